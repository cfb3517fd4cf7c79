using UnityEngine;

public class DebugLabel : MonoBehaviour
{
    public TextMesh Text;
    public Transform Target;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Shows the target's z depth, so Text and Target must both be assigned.
        Text.text = this.name + ":" + Target.position.z;
    }
}
