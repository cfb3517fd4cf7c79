using UnityEngine;

public class AntiRotate : MonoBehaviour
{
    /// <summary>
    /// Captured once in Awake, before any parent can turn this object, so it keeps its spawn
    /// orientation.
    /// </summary>
    Quaternion rotation;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void Awake()
    {
        rotation = transform.rotation;
    }

    /// <summary>
    /// Runs after every Update, so whatever rotation the parent applied this frame is overwritten
    /// before rendering.
    /// </summary>
    void LateUpdate()
    {
        transform.rotation = rotation;
    }
}
