/*
 * Removes its own GameObject when MessageDone is called.
 */
using UnityEngine;

public class MessageAlert : MonoBehaviour
{
    public void MessageDone()
    {
        Destroy(this.gameObject);
    }
}
