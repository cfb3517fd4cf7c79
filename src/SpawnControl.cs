/*
 * Hides a spawned object behind a pooled warp-in particle effect. OnEnable disables its
 * navigation, sprite and canvas and plays the effect, and Update shows the sprite and restores
 * navigation once the effect has finished.
 */
using UnityEngine;

public class SpawnControl : MonoBehaviour
{
    public Transform WarpInPrefab;

    Transform Warp;

    NavigationControl nav;
    SpriteRenderer sr;
    Canvas canvas;
    ParticleSystem ps;

    // Use this for initialization
    void Start()
    {
    }

    private void OnEnable()
    {
        // Until the pools are ready, the object is left as it is and no warp effect is spawned.
        if (Persist.Instance.poolsdone == false)
            return;

        // The lookups are cached, so re-enabling a pooled object reuses the components found the
        // first time.
        if (nav == null)
            nav = GetComponentInChildren<NavigationControl>();
        if (sr == null)
            sr = GetComponentInChildren<SpriteRenderer>();
        if (canvas == null)
            canvas = GetComponentInChildren<Canvas>();

        nav.enabled = false;
        sr.enabled = false;
        canvas.enabled = false;


        Warp = Persist.Instance.objectPooler.SpawnFromPool(WarpInPrefab.name, transform.position, WarpInPrefab.rotation).transform;
        ps = Warp.GetComponent<ParticleSystem>();
        ps.Play();

    }


    // Update is called once per frame
    void Update()
    {
        // ps works as a pending flag. OnEnable sets it, and clearing it here makes the restore and
        // the despawn run once per enable.
        if (ps != null && ps.IsAlive() == false)
        {
            sr.enabled = true;
            nav.enabled = true;
            Persist.Instance.objectPooler.Despawn(Warp.gameObject, 0f);
            ps = null;
        }
    }
}
