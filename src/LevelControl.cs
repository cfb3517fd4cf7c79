/*
 * Runs one level's goals and its scripted enemy waves from a tick that Start sets to fire once a
 * second. Each tick first checks the mineral, ship-kill and survival targets against the shared
 * Persist totals and the level time. It updates the top message and completes the level once every
 * nonzero target is met. It then moves each configured Wave through a small state machine.
 * NotStarted waits on its triggers, Triggered starts a spawn coroutine, and that coroutine either
 * re-arms the wave as NotStarted with new triggers or marks it Complete, which can release waves
 * that name it as their trigger.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelControl : MonoBehaviour
{
    /// <summary>
    /// A target of zero drops that objective: Start marks it met and leaves it out of ReqCount.
    /// </summary>
    [Header("Completion Targets")]
    public int MineralsRequired = 20;
    public int ShipKillsRequired = 5;
    public int SurviveSeconds = 1;

    [Header("References")]
    public GameObject TopMsg;
    public Text TopMsgText;

    [Header("AttackWaves")]
    public List<Wave> Waves;    // enemy attack waves

    [System.Serializable]
    public class Wave
    {
        public int WaveID;
        public WaveStates waveState;
        /// <summary>
        /// Zero means no mineral condition, otherwise TotalMinerals must reach this value;
        /// ResetWaveToRepeat rewrites it when the wave repeats.
        /// </summary>
        public int TriggerMinerals;
        public int TriggerSeconds;
        /// <summary>
        /// Index into Waves of a wave that must be Complete first, not a WaveID; a negative value
        /// means no dependency.
        /// </summary>
        public int TriggerWaveID;
        public Transform Prefab;
        public int NumberToSpawn;
        public float TimeBetweenSpawns = 0.1f;  // default
        /// <summary>
        /// Number of extra runs after the first: the default 1 gives two runs in total, because
        /// SpawnWave decrements it and re-arms while it is above zero.
        /// </summary>
        public int RepeatCount = 1;     // default
        /// <summary>
        /// Offsets added to the current totals to build the next triggers on a repeat; zero keeps
        /// the previous trigger value.
        /// </summary>
        public int rTriggerMinerals;
        public int rTriggerSeconds;
    }
    public enum WaveStates
    {
        NotStarted,
        Triggered,
        Spawning,
        Complete
    }


    /// <summary>
    /// Per-objective flags stop an objective being counted or announced twice; ReqMet counts how
    /// many have flipped and is compared with ReqCount.
    /// </summary>
    private bool MineralReqMet;
    private bool ShipKillReqMet;
    private bool TimeReqMet;
    private int ReqCount;
    private int ReqMet;


    void Start()
    {
        MineralReqMet = (MineralsRequired == 0) ? true : false;
        ShipKillReqMet = (ShipKillsRequired == 0) ? true : false;
        TimeReqMet = (SurviveSeconds == 0) ? true : false;

        ReqCount = 0;
        ReqCount += (MineralsRequired == 0) ? 0 : 1;
        ReqCount += (ShipKillsRequired == 0) ? 0 : 1;
        ReqCount += (SurviveSeconds == 0) ? 0 : 1;

        // Called by name, so the string must match the method; the first call comes one second
        // after Start.
        InvokeRepeating("Update1sec", 1, 1);
    }

    void Update1sec()
    {
        UpdateObjectives();

        // do attack waves
        if (Waves != null && Waves.Count > 0)
        {
            CheckWaves();
        }
    }






    //--------------------------------- Mission Objectives
    void UpdateObjectives()
    {
        // While the flag stays set nothing more is checked, so CompleteLevel is not called again
        // from here.
        if (Persist.Instance.levelJustCompleted) { return; }

        if (MineralsRequired > 0 && !MineralReqMet && Persist.Instance.TotalMinerals >= MineralsRequired)
        {
            MineralReqMet = true;
            ReqMet++;
            Persist.Instance.MessageAlert("Minerals objective met!", true);
        }
        if (ShipKillsRequired > 0 && !ShipKillReqMet && Persist.Instance.TotalEnemyShipKills >= ShipKillsRequired)
        {
            ShipKillReqMet = true;
            ReqMet++;
            Persist.Instance.MessageAlert("Ship kill objective met!", true);
        }
        if (SurviveSeconds > 0 && !TimeReqMet && Time.timeSinceLevelLoad >= SurviveSeconds)
        {
            TimeReqMet = true;
            ReqMet++;
            Persist.Instance.MessageAlert("Time survival objective met!", true);
        }

        // With every target zero, ReqCount and ReqMet are both 0 and the level completes on the
        // first tick.
        if (ReqMet == ReqCount)
        {   // all objectives met - level complete!
            TopMsgText.text = "ALL OBJECTIVES COMPLETE - PRESS ESC WHEN READY TO LEAVE";
            Persist.Instance.levelJustCompleted = true;
            Persist.Instance.CompleteLevel();
        }
        else
        {   // update the obj progress message
            if (ReqMet >= 0)
            {
                TopMsgText.text = ReqMet.ToString() + "/" + ReqCount.ToString() + " OBJECTIVES COMPLETE";
            }
        }
    }



    //--------------------------------- Enemy Attack Waves
    void CheckWaves()
    {
        
        // Each wave moves at most one state per tick, so a wave triggered here is spawned on the
        // following tick, about a second later.
        foreach (Wave w in Waves)
        {
            switch (w.waveState)
            {
                case WaveStates.NotStarted: CheckTriggers(w); break;
                case WaveStates.Triggered: ActionWave(w); break;    // assumes when in this state, the wave is ready to start
                case WaveStates.Spawning: break;
                case WaveStates.Complete: break;
                default: break;
            }
        }
    }   //CheckWaves



    //----------------------------- check triggers that start a spawn wave
    void CheckTriggers(Wave w)
    {
        // All three conditions must hold at once; && stops at the first false one, so the wave
        // dependency is only looked up when the mineral and time checks pass.
        if (CheckMineralTrigger(w.TriggerMinerals) && CheckTimeTrigger(w.TriggerSeconds) && CheckTriggerTrigger(w.TriggerWaveID))
        {
            w.waveState = WaveStates.Triggered;
        }
    }

    bool CheckMineralTrigger(int m)
    {
        if (m == 0 || (m > 0 && Persist.Instance.TotalMinerals >= m))
        {
            return true;
        }
        return false;
    }
    bool CheckTimeTrigger(int s)
    {
        if (s == 0 || (s > 0 && Time.timeSinceLevelLoad >= s))
        {
            return true;
        }
        return false;
    }
    bool CheckTriggerTrigger(int i)
    {
        // A nonnegative i is used directly as a list index, so it must lie within Waves.
        if (i < 0 || Waves[i].waveState == WaveStates.Complete)
        {   // no trigger or trigger if complete
            return true;
        }
        return false;
    }


    //---------------------------- do an attack wave
    void ActionWave(Wave w)
    {
        // set the wave state to spawning, which will tell the calling code to stop calling this until reset
        w.waveState = WaveStates.Spawning;

        // signal the start to the player
        Persist.Instance.MessageAlert("ALERT: Enemy warp fields detected!", true);

        // start to spawn the wave
        StartCoroutine(SpawnWave(w));
    }

    IEnumerator SpawnWave(Wave w)
    {
        for (int x = 0; x < w.NumberToSpawn; x++)
        {
            // Random point with x in [-30, 30) and y in [-15, 15), at z -1.
            Vector3 location = new Vector3(Random.value * 60 - 30, Random.value * 30 - 15, -1);
            // The pool is looked up by the prefab's GameObject name.
            Persist.Instance.objectPooler.SpawnFromPool(w.Prefab.gameObject.name, location, w.Prefab.rotation);

            // The wait also follows the last spawn, so the state changes one TimeBetweenSpawns
            // after it.
            yield return new WaitForSeconds(w.TimeBetweenSpawns);
        }

        // all spawned - set so that it either can be repeated or marked complete
        if (w.RepeatCount > 0)
        {
            w.RepeatCount--;
            ResetWaveToRepeat(w);
            w.waveState = WaveStates.NotStarted;
        }
        else
        {
            w.waveState = WaveStates.Complete;
        }
    }



    //---------------------------- set the wave trigger times to make the wave repeat again
    void ResetWaveToRepeat(Wave w)
    {
        if (w.rTriggerMinerals > 0)
        {
            // Example: 47 minerals collected and rTriggerMinerals 10 make the next trigger 57.
            w.TriggerMinerals = Mathf.FloorToInt(Persist.Instance.TotalMinerals) + w.rTriggerMinerals;
        }

        // With a zero offset the old seconds trigger stays; level time has already passed it, so
        // the time check holds at once.
        if (w.rTriggerSeconds > 0)
        {
            w.TriggerSeconds = Mathf.FloorToInt(Time.timeSinceLevelLoad) + w.rTriggerSeconds;
        }
    }


}
