using UnityEngine;

public class Todo : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Destroys its own GameObject at scene start, so it never remains in the running game.
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
