/*
 * Plays the assigned explosion clip once through Persist's shared player when the object starts.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public AudioClip ExplosionSound;

    private void Start()
    {
        if (ExplosionSound != null)
        {
            Persist.Instance.PlayWav(ExplosionSound);
        }
    }

    private void RemoveExplosion()
    {
    }

}
