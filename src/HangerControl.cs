using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HangerControl : MonoBehaviour
{
    [Header("Hanger Settings")]
    public HangerType hangerType; // hanger or repair dock
    /// <summary>
    /// Also the size of DockedShips; read once in Start, so changing it later has no effect.
    /// </summary>
    public int HangerBays = 3; // how many ships can it hold, spawn from pool
    public Transform ShipPrefeb; // what ships it holds
    public float ShipLaunchCost = 1; // how much power is used per ship launch
    public float LaunchCD = 0.5f; // launch lower limit CD in secs
    /// <summary>
    /// While above 0, no launch happens; counts down in LaunchWing.
    /// </summary>
    private float LaunchTime = 0f; // launch CD countdown
    public CircleCollider2D VisionRange; // vision circle collider
    private GameObject[] DockedShips; // the hanger bays
    private PowerControl PowerComponent;
    public Transform CurTarget; // my target
    private float TargetCheckCD = 1f; // time to wait before next target search
    private float TargetCheck = 0; // time left 'till next target search
    private List<HealthControl> RepairableNodesInVisionRange = new List<HealthControl>();
    /// <summary>
    /// Cached count of the repair queue, refreshed in CalcRepairsNeeded; read by
    /// GetRepairableTargetCount.
    /// </summary>
    private int RepairableTargets = 0;
    /// <summary>
    /// Queue of damaged nodes waiting for a drone; entries can go stale and are checked again when
    /// taken.
    /// </summary>
    private Queue<HealthControl> NeedRepair = new Queue<HealthControl>();

    public enum HangerType   // determines hanger type on prefab creation in inspector
    {
        FighterDock, // launch fighters to attack
        RepairDock  // launch repair drones to fix ships/nodes
    };

    // Use this for initialization
    void Start()
    {
        PowerComponent = GetComponent<PowerControl>();
        // All ships are pulled from the pool up front, named after the prefab, so the pool must
        // hold a key matching ShipPrefeb.name.
        DockedShips = new GameObject[HangerBays];
        for (int i = 0; i < HangerBays; i++)
        {
            DockedShips[i] = Persist.Instance.objectPooler.SpawnFromPool(ShipPrefeb.name, transform.position, ShipPrefeb.rotation);
            // Ships get this hangar as Home before they are activated.
            DockedShips[i].GetComponent<NavigationControl>().Home = transform;
            // if we're a repair dock, make docked ships active (they will stay docked waiting for repairs)
            DockedShips[i].SetActive((hangerType == HangerType.FighterDock) ? false : true);

        }
        // The list of repairable nodes is built here and again each Update, so nodes built later
        // in range are added.
        if (hangerType == HangerType.RepairDock)
        {
            CalcRepairTargetsInVisionRange();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs until construction is finished; assumes a PowerControl sits on the same
        // object.
        if (!PowerComponent.IsBeingBuilt)
        {
            if (hangerType == HangerType.FighterDock)
            {
                // A new search only happens when there is no target; the target is cleared after
                // each launch.
                if (CurTarget == null)
                {
                    SearchForTarget();
                }
                if (CurTarget != null)
                {
                    LaunchWing();
                }

            }
            else // repair dock
            {
                CalcRepairTargetsInVisionRange();
                CalcRepairsNeeded();

            }
        }
    }

    /// <summary>
    /// Returns the number of bays, not how many ships are in them; 0 before Start.
    /// </summary>
    public int HowManyShipsDocked()
    {
        if (DockedShips != null)
            return DockedShips.Length;
        else
            return 0;
    }
    /// <summary>
    /// Limits the physics search to once per TargetCheckCD, 1 s, rather than every frame.
    /// </summary>
    private void SearchForTarget() // decrement countdown timer, when timer expires, CalcTargetInVisionRange
    {
        if (TargetCheck > 0)
        {
            TargetCheck -= Time.deltaTime;
        }
        else
        {
            TargetCheck = TargetCheckCD;
            CalcTargetInVisionRange();
        }
    }

    private void CalcRepairsNeeded()
    {
        // Nodes are not added twice; a destroyed or healed node is skipped. When the list is
        // empty, the count stays as it was.
        if (RepairableNodesInVisionRange.Count > 0)
        {
            foreach (HealthControl hc in RepairableNodesInVisionRange)
            {
                if (!NeedRepair.Contains(hc))
                {
                    if (hc != null && hc.IsDamaged())
                    {
                        NeedRepair.Enqueue(hc);
                    }
                }
            }
            RepairableTargets = NeedRepair.Count;
        }
    }

    /// <summary>
    /// Stale entries are thrown away until a node that is still damaged is found; null when none is
    /// left.
    /// </summary>
    public Transform GetRepairTarget()
    {
        if (NeedRepair.Count > 0)
        {
            while (NeedRepair.Count > 0)
            {
                HealthControl hc = NeedRepair.Dequeue();
                if ((hc != null) && hc.IsDamaged())
                {
                    return hc.transform;
                }
            }
        }
        return null;
    }

    private bool CalcRepairTargetsInVisionRange()
    {
        try
        {
            // Overlaps beyond 20 are dropped.
            Collider2D[] hits = new Collider2D[20]; //the most nodes that can ever combust into flame

            ContactFilter2D contactFilter2D = new ContactFilter2D();
            contactFilter2D.useLayerMask = true;
            contactFilter2D.layerMask = LayerMask.GetMask("Nodes");

            int hitCount = VisionRange.OverlapCollider(contactFilter2D, hits);

            // With no hits the old list is kept, not emptied.
            if (hitCount > 0)
            {
                RepairableNodesInVisionRange.Clear();

                for (int i = 0; i < hitCount; i++)
                {
                    // Each entry may be null if the hit object has no HealthControl;
                    // CalcRepairsNeeded skips nulls.
                    RepairableNodesInVisionRange.Add(hits[i].transform.GetComponent<HealthControl>());
                }
            }
            else
            {
                return false;
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }
        // Returns false on every path, so the result tells nothing.
        return false;
    }

    public int GetRepairableTargetCount()
    {
        return RepairableTargets;
    }

    private bool CalcTargetInVisionRange() // see if there are any enemy units in my vision range
    {
        // A one-slot buffer, so only one overlapping collider is taken as the target.
        Collider2D[] hits = new Collider2D[1];

        ContactFilter2D contactFilter2D = new ContactFilter2D();
        contactFilter2D.useLayerMask = true;
        // A hangar on layer 13 hunts "Nodes"; any other layer hunts "Enemy".
        contactFilter2D.layerMask = LayerMask.GetMask((gameObject.layer == 13) ? "Nodes" : "Enemy");

        int hitCount = VisionRange.OverlapCollider(contactFilter2D, hits);

        if (hitCount > 0)
        {
            CurTarget = hits[0].transform;
            return true;
        }
        return false;
    }

    private void LaunchWing()
    {
        if (LaunchTime > 0) // is launchCD expired yet?
        {
            LaunchTime -= Time.deltaTime; // not yet
        }
        else
        {
            // With too little power the timer stays at 0 and a launch is tried again every frame.
            if (EnoughEnergy())
            {
                // Power is spent only when LaunchShip finds a docked ship; the target is cleared
                // either way.
                LaunchTime = LaunchCD; // reset CD
                if (LaunchShip() && PowerComponent != null)
                {
                    PowerComponent.UsePower(ShipLaunchCost);
                }
                CurTarget = null;
            }
        }
    }

    private bool EnoughEnergy()
    {
        // A hangar without PowerControl always has enough energy.
        return ((PowerComponent == null) ? true : (ShipLaunchCost <= PowerComponent.Power));
    }

    private bool LaunchShip()
    {
        foreach (GameObject d in DockedShips)
        {
            if (d != null)
            {
                // An inactive ship counts as docked; the first one found is sent at CurTarget.
                if (!d.activeInHierarchy) // not been spawned yet, spawn our fighter wing
                {
                    NavigationControl nav = d.GetComponent<NavigationControl>();
                    nav.CurTarget = CurTarget;
                    d.SetActive(true);
                    return true;
                }
            }
        }
        return false;
    }
}
