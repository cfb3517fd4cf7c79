/*
 * Runs an auto-targeting weapon for its object. Each frame, Update fires at CurrentTarget while it
 * is live. Without a live target, Update scans ShootRange for the nearest collider on the allowed
 * layers and takes it as the next target. Both firing paths count NextShot down by frame time.
 * When it runs out, each path checks range and energy, fires, charges EnergyCost to PowerControl
 * and resets the cooldown. Failing either check drops the target, so the next frame rescans. The
 * laser path only draws a beam and plays an animation; its damage is applied in TurnLaserOff.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class WeaponControl : MonoBehaviour
{
    public enum WeaponType { None, Laser, Missile };

    public WeaponType Weapon = WeaponType.Laser;

    public bool OnlyTargetProjectiles = false;

    public float ShootCD = 1f;
    float NextShot;

    public int ShotDamage = 1;
    public float EnergyCost = 1f;

    public CircleCollider2D ShootRange;

    [SerializeField]
    public Transform CurrentTarget;

    public LineRenderer LaserLR;
    public Animator LaserAnim;

    public Transform ProjectilePrefab;

    public AudioClip WeaponSound;

    /// <summary>
    /// Orders colliders by squared distance to transform, nearest first, with nulls last. Squared
    /// distances keep the same order without a square root.
    /// </summary>
    public class Distcomp : Comparer<Collider2D>
    {
        public Transform transform;
        public override int Compare(Collider2D a, Collider2D b)
        {
            if (a == null && b == null)
                return 0;

            if (a == null)
                return 1;

            if (b == null)
                return -1;

            return (transform.position - a.transform.position).sqrMagnitude.CompareTo((transform.position - b.transform.position).sqrMagnitude);
        }

    }
    /// <summary>
    /// One comparer per weapon; its transform is set just before each sort.
    /// </summary>
    Distcomp s_distcompare = new Distcomp();

    // Use this for initialization
    void Start()
    {
        // Starting NextShot at ShootCD means the first shot comes only after a full cooldown.
        NextShot = ShootCD;
        PowerComponent = GetComponent<PowerControl>();
    }

    private void OnEnable()
    {
        NextShot = ShootCD;
        CurrentTarget = null;
        if (LaserLR != null)
            LaserLR.enabled = false;
    }

    private CircleCollider2D TargetCollider;

    private float offset;
    Vector3 Hitpos;

    PowerControl PowerComponent;


    // Update is called once per frame
    void Update()
    {
        // The weapon works only when a PowerControl exists and is not being built, when the object
        // is on layer 13, or when it is tagged HomeShip. Otherwise it idles.
        if (!(PowerComponent != null && !PowerComponent.IsBeingBuilt || gameObject.layer == 13 || tag == "HomeShip"))
            return;

        // A target that has been deactivated fails the activeSelf check, which sends the weapon
        // back to scanning.
        if (CurrentTarget != null && CurrentTarget.gameObject.activeSelf)
        {
            switch (Weapon)
            {
                case WeaponType.None:
                    break;

                case WeaponType.Laser:
                    ShootLaserAtTarget();
                    break;

                case WeaponType.Missile:
                    ShootProjectileAtTarget();
                    break;
            }

        }
        else
        {
            CalcNearestTargetInRange(OnlyTargetProjectiles);
        }
    }


    void ShootProjectileAtTarget()
    {
        if (NextShot > 0)
        {
            NextShot -= Time.deltaTime;
        }
        else
        {
            // Cached per target. It is cleared along with CurrentTarget when the target leaves
            // range or energy runs short, and when a new target is picked.
            if (TargetCollider == null)
                TargetCollider = CurrentTarget.GetComponent<CircleCollider2D>();

            // The cooldown resets even when the checks below fail, so a newly picked target also
            // waits a full ShootCD before its first shot.
            NextShot = ShootCD;
            if (ShootRange.IsTouching(TargetCollider) && EnoughEnergy())
            {
                Transform projectile = Persist.Instance.objectPooler.SpawnFromPool(ProjectilePrefab.name, transform.position, Quaternion.identity).transform;
                // The pooled projectile is scheduled to despawn after 8 seconds whether or not it
                // reaches its target.
                Persist.Instance.objectPooler.Despawn(projectile.gameObject,8f);

                projectile.GetComponent<Projectile>().SetTarget(CurrentTarget);
                if (WeaponSound != null)
                    Persist.Instance.PlayWav(WeaponSound);

                if (PowerComponent != null)
                {
                    PowerComponent.UsePower(EnergyCost);
                }

            }
            else
            {
                CurrentTarget = null;
                TargetCollider = null;
            }
        }

    }


    void ShootLaserAtTarget()
    {
        if (NextShot > 0)
        {
            NextShot -= Time.deltaTime;
            // Between shots, a visible beam follows the moving target, reusing the offset chosen
            // when the shot was fired.
            if (LaserLR.enabled == true)
            {
                LaserLR.SetPosition(0, new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f));
                Hitpos = new Vector3(CurrentTarget.position.x + offset, CurrentTarget.position.y + offset, CurrentTarget.position.z - 0.1f);
                LaserLR.SetPosition(1, Hitpos);
            }
        }
        else
        {
            if (TargetCollider == null)
                TargetCollider = CurrentTarget.GetComponent<CircleCollider2D>();


            NextShot = ShootCD;
            if (ShootRange.IsTouching(TargetCollider) && EnoughEnergy())
            {
                LaserLR.SetPosition(0, new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f));
                // A random value in [-0.5, 0.5], clamped to half the target radius and added to
                // both x and y. For example, radius 0.4 limits it to ±0.2, so a roll of 0.45
                // becomes 0.2.
                offset = Mathf.Clamp(UnityEngine.Random.value - 0.5f, -TargetCollider.radius / 2, TargetCollider.radius / 2);
                Hitpos = new Vector3(CurrentTarget.position.x + offset, CurrentTarget.position.y + offset, CurrentTarget.position.z - 0.1f);
                LaserLR.SetPosition(1, Hitpos);
                LaserLR.enabled = true;

                // Replays the laser animation from the start on layer 0 for each shot.
                LaserAnim.Play(0, 0, 0);
                LaserAnim.enabled = true;

                if (WeaponSound != null)
                    Persist.Instance.PlayWav(WeaponSound);

                if (PowerComponent != null)
                {
                    PowerComponent.UsePower(EnergyCost);
                }

            }
            else
            {
                CurrentTarget = null;
                TargetCollider = null;
            }
        }
    }

    /// <summary>
    /// Without a PowerControl, energy never limits firing. A cost exactly equal to Power still
    /// counts as enough.
    /// </summary>
    bool EnoughEnergy()
    {
        if ((PowerComponent != null) && (EnergyCost > PowerComponent.Power))
            return false;
        else
            return true;

    }

    /// <summary>
    /// Applies ShotDamage at the beam's hit point if the target is still active. A true result from
    /// TakeDamage clears the target, so the next frame rescans.
    /// </summary>
    void TurnLaserOff()
    {
        if (CurrentTarget != null && CurrentTarget.gameObject.activeSelf)
            if (CurrentTarget.GetComponent<HealthControl>().TakeDamage(ShotDamage, Hitpos))
                CurrentTarget = null;
    }

    void CalcNearestTargetInRange(bool IncludeProjectiles)
    {
        // Only up to 10 overlaps are collected, and the nearest target is chosen among those.
        Collider2D[] results = new Collider2D[10];

        ContactFilter2D TargetFilter;
        TargetFilter = new ContactFilter2D();
        TargetFilter.useLayerMask = true;

        // Objects on layer 13 target nodes and the home ship. Other objects target enemies or,
        // when IncludeProjectiles is set, only enemy projectiles.
        if (gameObject.layer == 13)
        {
            TargetFilter.layerMask = LayerMask.GetMask("Nodes", "HomeShip");
        }
        else
        {
            if (IncludeProjectiles)
                TargetFilter.layerMask = LayerMask.GetMask("EnemyProjectile");
            else
                TargetFilter.layerMask = LayerMask.GetMask("Enemy");
        }

        int resultcount = ShootRange.OverlapCollider(TargetFilter, results);

        // The array is new, so unfilled slots stay null and the comparer puts them last, leaving
        // the nearest hit in results[0].
        if (resultcount > 1)
        {
            s_distcompare.transform = transform;
            Array.Sort(results, s_distcompare);
        }

        if (resultcount > 0)
        {
            CurrentTarget = results[0].transform;
            // Clearing the cached collider makes the next shot fetch the new target's
            // CircleCollider2D.
            TargetCollider = null;
        }
    }
}
