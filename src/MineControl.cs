/*
 * Mines nearby asteroids into the shared mineral totals once its PowerControl reports it is no
 * longer being built. At Start it gathers up to six overlapping colliders on the Asteroid layer,
 * nearest first. It also creates one beam child per asteroid, so Beams and AsteroidsNear share
 * indices. Each mining cycle pays PowerToMine for every asteroid that still has minerals, plays
 * that asteroid's beam, adds the mined minerals to Persist and shows the sum as combat text.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class MineControl : MonoBehaviour
{
    public CircleCollider2D RangeCollider;

    public int NumNear;
    public Collider2D[] AsteroidsNear;

    List<GameObject> Beams = new List<GameObject>();

    public float PowerToMine;
    public float MiningCycle;
    
    public int mineRate;

    float LastCycle;

    PowerControl powerCon;

    /// <summary>
    /// A single comparer is reused, and its transform is set before each sort.
    /// </summary>
    Distcomp s_distcompare = new Distcomp();


    void Start()
    {
        if (AsteroidsNear != null)
        {
            CalcGetAsteroidsInRange();
            CalcMiningBeams();
        }

        powerCon = GetComponent<PowerControl>();
    }

    

    void Update()
    {
        if (powerCon.IsBeingBuilt == false)
        {
            Mine();
        }
    }



    //---------------------------------------- Mining
    void Mine()
    {
        if (LastCycle > 0) { LastCycle -= Time.deltaTime; }

        // The countdown is only reset when some asteroid was paid for, so with no power or no
        // minerals a new attempt is made every frame.
        if (LastCycle <= 0)
        {
            // Power is charged per asteroid: three asteroids at a cost of 2 take 6 per cycle if
            // all are paid.
            float cost = PowerToMine;
            int sum = 0;

            for (int x = 0; x < NumNear; x++)
            {
                if (AsteroidsNear[x].GetComponent<Asteroid>().MineralsAvailable > 0 && powerCon.UsePower(cost) == true)
                {
                    LastCycle = MiningCycle;
                    Beams[x].GetComponent<Animator>().Play("beam");
                    int mined = AsteroidsNear[x].GetComponent<Asteroid>().MineMinerals(mineRate);
                    // Only positive returns are added to the sum.
                    if (mined > 0) { sum += mined; }
                }
            }

            // create floater
            if (sum > 0)
            {
                Persist.Instance.Minerals += sum;
                Persist.Instance.TotalMinerals += sum;
                Persist.Instance.CombatText("+"+sum.ToString("0"), transform);
            }
        }
    }

        

    void CalcMiningBeams()
    {
        Vector3 beampos = new Vector3() { x = 0, y = 0, z =  1};    // z negative to put in foreground (in Unity space)
        
        // Existing beams are destroyed first so that a repeated call does not leave extra beams.
        foreach (GameObject b in Beams)
        {
            Destroy(b);
        }

        Beams.Clear();
        for (int x = 0; x < NumNear; x++)
        {
            GameObject pb = Instantiate(Persist.Instance.BeamPrefab, beampos, Quaternion.identity).gameObject;
            // The shared counter is post-incremented, so each beam gets a different numeric
            // suffix.
            pb.name = Persist.Instance.BeamPrefab.name + Persist.Instance.NextBeamNumber++;
            pb.transform.parent = gameObject.transform;
            pb.GetComponent<BeamControl>().FromObj = gameObject;
            pb.GetComponent<BeamControl>().ToObj = AsteroidsNear[x].gameObject;

            Beams.Add(pb);
        }
    }



    void CalcGetAsteroidsInRange()
    {
        // Fixed buffer: at most 20 overlaps are recorded.
        Collider2D[] colliderArray = new Collider2D[20];

        ContactFilter2D filter = new ContactFilter2D();
        filter.useLayerMask = true;
        filter.layerMask = LayerMask.GetMask("Asteroid");

        int howmany = RangeCollider.OverlapCollider(filter, colliderArray);

        if (howmany > 0)
        {   // sort the array
            s_distcompare.transform = gameObject.transform;
            // Unused slots are null and sort to the end, so the first howmany entries are the
            // nearest colliders.
            Array.Sort(colliderArray, s_distcompare);

            AsteroidsNear = colliderArray;
            // Example: 9 overlaps give NumNear 6, and 4 overlaps give 4.
            NumNear = Math.Min(6, howmany);  // max of 6 for now
        }
        else
        {
            AsteroidsNear = colliderArray;
            NumNear = 0;
        }
    }



    public class Distcomp : Comparer<Collider2D>
    {
        public Transform transform;

        public override int Compare(Collider2D a, Collider2D b)
        {
            if (a == null && b == null)
            {
                return 0;
            }
            else if (a == null)
            {
                // A null collider sorts after any real one.
                return 1;
            }
            else if (b == null)
            {
                return -1;
            }

            // Squared distances give the same order as true distances without needing a square
            // root.
            Vector3 t = transform.position - a.transform.position;
            float A = t.sqrMagnitude;

            Vector3 u = transform.position - b.transform.position;
            float B = u.sqrMagnitude;

            return A.CompareTo(B);
        }
    }//distcomp
}
