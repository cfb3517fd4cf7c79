using UnityEngine;

public class HealthControl : MonoBehaviour
{

    public int MaxHealth = 20;
    public int CurHealth = 20;
    public int MaxShields = 10;
    public int CurShields = 10;
    public Transform DamageEffectPrefab;

    private Canvas HealthCanvas;
    private UnityEngine.UI.Image HealthBar;
    public Transform MouseRef;

    public Transform[] Explosions;

    // Use this for initialization
    void Start()
    {
        // Throws if there is no Mouse in the scene.
        MouseRef = (FindObjectOfType(typeof(Mouse)) as Mouse).transform;
        HealthCanvas = gameObject.GetComponentInChildren<Canvas>();
        HealthBar = gameObject.GetComponentInChildren<UnityEngine.UI.Image>();
    }


    /// <summary>
    /// Pooled objects are reset to full each time they are enabled, since they are reused rather
    /// than created.
    /// </summary>
    private void OnEnable()
    {
        CurHealth = MaxHealth;
        CurShields = MaxShields;
        if (HealthBar != null)
        {
            HealthBar.fillAmount = 1;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (HealthBar != null)
        {
            // At full health the bar reads full; the canvas is left as it is, so it is never
            // hidden again here once shown.
            if (CurHealth == MaxHealth)
            {
                HealthBar.fillAmount = 1;
                return;
            }
            else
            {
                HealthCanvas.enabled = true;
                // Float division, else the integers would truncate to 0. E.g. 15/20 gives 0.75.
                HealthBar.fillAmount = ((float)CurHealth / (float)MaxHealth);
            }
        }
    }

    /// <summary>
    /// Shields are not used here. An object already at 0 health takes no damage, so death is
    /// handled only once.
    /// </summary>
    public bool TakeDamage(int Damage, Vector3 Hitpos) //reduce HP value, when 0 die, return true if we're dead
    {
        if (CurHealth > 0)
        {
            CurHealth -= Damage;
            if (CurHealth <= 0) // is dead
            {
                CurHealth = 0;
                // if layer = Enemy or EnemyDrone, visualise explosion
                if ((gameObject.layer == 13) || (gameObject.layer == 15) || (gameObject.layer == 16) || (gameObject.layer == 17))
                {
                    EnemyDeath(gameObject.layer);
                    return true;
                }
                else // we're a node or allied drone
                {
                    Debug.Log("killed a:"+gameObject.tag + ":" + gameObject.name);
                    Explode();
                    // Allied deaths return false and are not deactivated here; the Mouse is told
                    // to drop the object.
                    MouseRef.GetComponent<Mouse>().DestroyTarget(gameObject); // make mouse stop tracking us
                    return false;
                }
            }
            else // not dead yet, visualise hit
            {
                // The effect is spawned at the object's centre; Hitpos is not used.
                DamageEffect(Hitpos);
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Clamped to MaxHealth; returns true once fully repaired.
    /// </summary>
    public bool RepairDamage(int Repair) // increase HP value by Repair up to MaxHealth
    {
        CurHealth += Repair;
        if (CurHealth >= MaxHealth)
        {
            CurHealth = MaxHealth;
        }
        if (CurHealth == MaxHealth)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsDamaged() // return true if not at max health
    {
        if (CurHealth < MaxHealth)
            return true;
        else
            return false;
    }

    public void DamageEffect(Vector3 Hitpos) // create an explosion and remove after delay
    {
        GameObject GO = Persist.Instance.objectPooler.SpawnFromPool(DamageEffectPrefab.name, transform.position, Quaternion.identity);
        Persist.Instance.objectPooler.Despawn(GO, 1f);
    }

    private void EnemyDeath(int layer)
    {
        Explode();

        // Only layers 13 and 17 count as kills; both kinds are deactivated and go back to the
        // pool.
        if ((layer == 13) || (layer == 17))
        {
            // Kill Enemy or EnemySuicideDrone, inform Global
            Persist.Instance.AddKill(gameObject.tag);
            gameObject.SetActive(false);  //this either flags for level end, or respawn depending on lvl state
        }
        else
        {
            gameObject.SetActive(false);
        }

    }

    public void Explode() // create an explosion and remove after delay
    {

        // Only the first entry of Explosions is used; it must exist and be in the pool under its
        // name.
        GameObject GO = Persist.Instance.objectPooler.SpawnFromPool(Explosions[0].name, transform.position, Quaternion.identity);
        Persist.Instance.objectPooler.Despawn(GO, 1f);
    }

    public void RestoreHealthToMax(bool hideHealthCanvas = false)
    {
        CurHealth = MaxHealth;
        CurShields = MaxShields;
        // Throws if Start has not yet found a Canvas.
        HealthCanvas.enabled = !hideHealthCanvas;
    }

    public void ReinitPool()
    {
        CurHealth = MaxHealth;
        CurShields = MaxShields;
    }

    private void OnDestroy()
    {
    }
}
