/*
 * Keeps one game object alive across scene loads that carries minerals, power totals, score and
 * kill counts, the lists of game nodes and power stations, level unlock progress and audio
 * throttling. Scene loads drive it: build indices 2 to 7 call Init to reset per-level values and
 * rebuild node lists, and other scenes call InitGame to read saved level states from PlayerPrefs.
 * PowerControl objects report to it as generators register or finish building, and it in turn
 * flags every game node to redo its path search. A node table keyed by tag supplies build cost,
 * score value and kill counts for refunds and scoring.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.SceneManagement;
using System;

public class Persist : MonoBehaviour
{
    // stores some vars that need to persist no matter the scene
    //
    // mostly power stuff now

    public bool CheckedForUpdate;
    /// <summary>
    /// Read from and written back to the CSB PlayerPrefs key; once saved as "1", InitGame sets it
    /// true again on each later call.
    /// </summary>
    public bool CheatingScumBag;

    public int NextLinkNumber = 0;
    public int NextNodeNumber = 0;
    public int NextBeamNumber = 0;
    /// <summary>
    /// Starting stock; Init puts it back to 100 for each level and RefundMinerals adds to it.
    /// </summary>
    public float Minerals = 100;
    public float TotalMinerals = 0;
    public Transform BeamPrefab;

    /// <summary>
    /// Filled by AddPowerStationCalcMaxPowerLevel and trimmed by PowerStationDestroyed;
    /// GetPowerLevel sums stored power over these entries.
    /// </summary>
    public List<Transform> PowerStations = new List<Transform>();
    /// <summary>
    /// Rebuilt from scene tags by AddAllGameNodes; RecalcPathsOnGameNodes and GetRandomGameNode
    /// both work from it.
    /// </summary>
    public List<Transform> GameNodes = new List<Transform>();

    public float PowerLevel;
    /// <summary>
    /// Running sums of MaxPower over registered stations, like PowerGenRate below; AddAllGameNodes
    /// zeroes both before stations register again.
    /// </summary>
    public float MaxPowerLevel;

    public float PowerGenRate;

    public float TotalPowerGen;
    public Transform MessageObject;

    public Transform CombatTextPrefab;
    public Transform UI;
    public AudioSource audioSource;
    public bool poolsdone;
    public int TotalEnemyShipKills;
    public int score;

    /// <summary>
    /// Static, with one entry per level; index is scene build index minus 2, so scene 2 is entry 0
    /// and scene 7 is entry 5.
    /// </summary>
    public static LevelStates[] LevelState;
    /// <summary>
    /// Per-clip bookkeeping for PlayWav: how many copies of a clip are playing and how long each
    /// one lasts.
    /// </summary>
    public class Clip
    {
        public int numberPlaying = 0;   // 2 or 3 max on android, more on ios
        public float length;
    }
    public int sceneIndex;
    public bool levelJustCompleted;

    /// <summary>
    /// Set by the first Awake; other scripts reach the shared state through this property.
    /// </summary>
    public static Persist Instance { get; private set; }

    /// <summary>
    /// The numeric values matter: SaveLevelStates writes each state as one digit and InitGame
    /// parses them back.
    /// </summary>
    public enum LevelStates
    {
        Disabled = 0, Enabled = 1, Completed = 2, 
    }

    [Serializable]
    public class NodeInfo   // used in nodestable
    {
        public int buildcost;
        public int scorevalue;
        public int kills;
        public bool enemyship;
    }

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads, while a later duplicate
    /// destroys its own game object. The clip cap is half the device's real voices, e.g. 32 real
    /// voices give MaxClips 16, which PlayWav uses as a global limit.
    /// </summary>
    private void Awake()
    {
        
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
        else
        {
            Destroy(gameObject);
        }
        var audioconfig = AudioSettings.GetConfiguration();
        MaxClips = audioconfig.numRealVoices / 2;
        Debug.Log("rv:" + audioconfig.numRealVoices);
        Debug.Log("vv:" + audioconfig.numVirtualVoices);
        
        audioSource = GetComponent<AudioSource>();
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Count of one-shot clips PlayWav has started whose length has not yet elapsed; PlayWav starts
    /// no new clip once it reaches MaxClips.
    /// </summary>
    public int TotalClipsPlaying = 0;
    public int MaxClips = 0;
    public Dictionary<string, Clip> Clips = new Dictionary<string, Clip>();

    public Dictionary<string, NodeInfo> nodeTable;
    public AudioClip AlertAudioClip;
    public AudioClip Blip;

    /// <summary>
    /// Called for level scenes. Loads level states first if no other scene did, then resets
    /// per-level counters, rebuilds GameNodes and finds the Dynamic and ObjectPooler objects by
    /// name, so both must exist in every level scene. The node table is built once per run; later
    /// levels only zero its kill counts.
    /// </summary>
    public void Init()
    {
        Time.timeScale = 1;
        Debug.Log("...persist:Init()");

        if (LevelState == null)
            InitGame();
        TotalEnemyShipKills = 0;
        Minerals = 100;
        TotalMinerals = 0;
        PowerLevel = 0;
        MaxPowerLevel = 0;
        PowerGenRate = 0;
        TotalPowerGen = 0;
        levelJustCompleted = false;

        PowerStations.Clear();
        AddAllGameNodes();

        DynamicParent = GameObject.Find("Dynamic").transform;
        objectPooler = GameObject.Find("ObjectPooler").GetComponent<ObjectPooler>();


        if (nodeTable == null)
        {
            LoadNodeTable();
        }
        else
            ResetNodeTableKills();

    }

    /// <summary>
    /// Tags here must match the GameObject tags used elsewhere; an unlisted tag gets 0 from
    /// NodeCost and ScoreValue. The third argument is the score value, nonzero only for enemy
    /// ships.
    /// </summary>
    private void LoadNodeTable()
    {

        nodeTable = new Dictionary<string, NodeInfo>();
        AddToNodeTable("Node", 5, 0);
        AddToNodeTable("PowerGen", 50, 0);
        AddToNodeTable("Mine", 40, 0);
        AddToNodeTable("Laser", 75, 0);
        AddToNodeTable("Missile Platform", 90, 0);
        AddToNodeTable("Fighter Dock", 150, 0);
        AddToNodeTable("Repair Dock", 150, 0);
        AddToNodeTable("Enemy Bomber", 10, 20, true);
        AddToNodeTable("Enemy Scout", 10, 10, true);
        AddToNodeTable("Enemy UFO", 10, 30, true);
        AddToNodeTable("HomeShip", 100, 0);
        AddToNodeTable("Repair Drone", 100, 0);
    }

    private void ResetNodeTableKills()
    {
        foreach (string key in nodeTable.Keys)
        {
            NodeInfo item = nodeTable[key];
            item.kills = 0;
        }
    }

    [HideInInspector]
    public Transform DynamicParent;
    [HideInInspector]
    public ObjectPooler objectPooler;

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each tag can be added once.
    /// </summary>
    void AddToNodeTable(string tag, int buildcost, int scorevalue, bool enemyship=false)
    {
        NodeInfo item = new NodeInfo();
        item.buildcost = buildcost;
        item.scorevalue = scorevalue;
        item.enemyship = enemyship;
        nodeTable.Add(tag, item);
    }

    public int NodeCost(string tag) { 
       
        if (!nodeTable.ContainsKey(tag)) return 0;

        return nodeTable[tag].buildcost;
    }

    public int ScoreValue(string tag)
    {

        if (!nodeTable.ContainsKey(tag)) return 0;

        return nodeTable[tag].scorevalue;
    }

    /// <summary>
    /// Unknown tags are only logged. A known tag bumps its kill count and adds its score value to
    /// score, e.g. an Enemy UFO adds 30, and counts toward TotalEnemyShipKills only if flagged as
    /// an enemy ship.
    /// </summary>
    public void AddKill(string tag)
    {
        
        if (!nodeTable.ContainsKey(tag))
        {
            Debug.Log("addkill:nodetable key doesnt exist:" + tag);
            return;
        }

        nodeTable[tag].kills++;
        score += nodeTable[tag].scorevalue;
        if (nodeTable[tag].enemyship)
            TotalEnemyShipKills++;
    }

    public int GetKills(string tag)
    {
        if (!nodeTable.ContainsKey(tag))
        {
            Debug.Log("getkills:nodetable key doesnt exist:" + tag);
            return 0;
        }

        return nodeTable[tag].kills;

    }

    /// <summary>
    /// Refund is half the build cost by integer division, so a Laser costing 75 returns 37 and a
    /// Node costing 5 returns 2. Tags with no cost give nothing; the position is not used.
    /// </summary>
    public void RefundMinerals(string tag, Vector3 position)
    {
        int refund = NodeCost(tag);
        if (refund > 0)
            Minerals += refund/2;
 
    }

    public string NodeTableDebug()
    {
        string stuff = "";
        NodeInfo item;

        foreach (string key in nodeTable.Keys)
        { 
            item = nodeTable[key];
            stuff += key + ":" + item.kills + "\n";
        }

        return stuff;
    }

    /// <summary>
    /// Returns null when no nodes are registered; Random.Range with int bounds excludes the upper
    /// bound, so the index is always in range.
    /// </summary>
    public Transform GetRandomGameNode()
    {
        if (GameNodes.Count <= 0) return null;
        return GameNodes[UnityEngine.Random.Range(0, GameNodes.Count)];
    }


    /// <summary>
    /// Whole seconds since the level loaded, shown as minutes and seconds; 125.7 s truncates to 125
    /// and shows 02:05. The mm format shows only the minutes part, so hours are not shown.
    /// </summary>
    public string GetTimeOnLevel()
    {
        return TimeSpan.FromSeconds((int)Time.timeSinceLevelLoad).ToString(@"mm\:ss");
    }

    /// <summary>
    /// Sums the current stored power of every registered station and caches it in PowerLevel; each
    /// entry must still carry a PowerControl component.
    /// </summary>
    public float GetPowerLevel()
    {
        float level = 0;

        foreach(Transform PowerStation in PowerStations)
        {
            PowerControl pw = PowerStation.GetComponent<PowerControl>();
            level += pw.ReadPower();            
        }

        PowerLevel = level;
        return level;
    }

    public void AddGameNode(Transform NewNode)
    {
        GameNodes.Add(NewNode);
    }

    public void DelGameNode(Transform NewNode)
    {
        GameNodes.Remove(NewNode);
    }

    /// <summary>
    /// Only sets a flag; each node's own Update sees it and restarts its path search.
    /// </summary>
    public void RecalcPathsOnGameNodes()
    {
        foreach (Transform GameNode in GameNodes)
        {
            PowerControl pwc = GameNode.GetComponent<PowerControl>();
            pwc.RecalcPath = true;
        }
    }

    /// <summary>
    /// Collects consumers and generators by tag in a fixed order; objects tagged Node are not
    /// included. MaxPowerLevel and PowerGenRate are zeroed here because each generator adds its
    /// share again when it registers.
    /// </summary>
    public void AddAllGameNodes()
    {
        GameNodes.Clear();
        
        GameObject[] mListMines = GameObject.FindGameObjectsWithTag("Mine");
        foreach (GameObject mGameObject in mListMines)
            GameNodes.Add(mGameObject.transform);
        GameObject[] mListLasers = GameObject.FindGameObjectsWithTag("Laser");
        foreach (GameObject mGameObject in mListLasers)
            GameNodes.Add(mGameObject.transform);
        GameObject[] mListDocks = GameObject.FindGameObjectsWithTag("Fighter Dock");
        foreach (GameObject mGameObject in mListDocks)
            GameNodes.Add(mGameObject.transform);
        GameObject[] mListRepBays = GameObject.FindGameObjectsWithTag("Repair Dock");
        foreach (GameObject mGameObject in mListRepBays)
            GameNodes.Add(mGameObject.transform);
        GameObject[] mListMissileTurs = GameObject.FindGameObjectsWithTag("Missile Platform");
        foreach (GameObject mGameObject in mListMissileTurs)
            GameNodes.Add(mGameObject.transform);
        MaxPowerLevel = 0;
        PowerGenRate = 0;
        GameObject[] mListPowerGens = GameObject.FindGameObjectsWithTag("PowerGen");
        foreach (GameObject mGameObject in mListPowerGens)
        {
            Debug.Log("addallgamenodes():" + mGameObject.name);
            GameNodes.Add(mGameObject.transform);
        }
    }

    /// <summary>
    /// Adds the station and its MaxPower and GenRate to the running totals; PowerStationDestroyed
    /// subtracts the same amounts, so the two calls must pair up. PowerControl.Start calls this for
    /// each PowerGen-tagged object.
    /// </summary>
    public void AddPowerStationCalcMaxPowerLevel(Transform PowerStation)
    {
        // when power gen is completed ... called by it to add it to the list of stations

        Debug.Log("...add ps");
        PowerStations.Add(PowerStation);
        PowerControl pw = PowerStation.GetComponent<PowerControl>();
        MaxPowerLevel += pw.MaxPower;
        PowerGenRate += pw.GenRate;
    }

    public void PowerStationDestroyed(Transform PowerStation)
    {
        PowerStations.Remove(PowerStation);
        PowerControl pw = PowerStation.GetComponent<PowerControl>();
        MaxPowerLevel -= pw.MaxPower;
        PowerGenRate -= pw.GenRate;
    }

    /// <summary>
    /// Spawns the message prefab under the UI object and writes the text to both its TextMesh and
    /// its first child's TextMesh, which must exist. Sound goes through PlayWav, so the same clip
    /// caps apply.
    /// </summary>
    public void MessageAlert(string msgtext, bool playSound=false)
    {
        if (playSound && AlertAudioClip!=null)
        {
            PlayWav(AlertAudioClip);
        }

        GameObject Alert = Instantiate(MessageObject.gameObject, UI);

        TextMesh mesh = Alert.GetComponent<TextMesh>();
        mesh.text = msgtext;
        // The outline is the child's TextMesh.
        TextMesh outline = Alert.transform.GetChild(0).GetComponent<TextMesh>();
        outline.text=msgtext;


    }

    /// <summary>
    /// With worldPositionStays false the text sits at the parent's local origin and follows the
    /// object.
    /// </summary>
    public void CombatText(string msgtext, Transform parentobj)
    {
        GameObject ct = Instantiate(CombatTextPrefab.gameObject, parentobj, false);
        TextMesh mesh = ct.GetComponent<TextMesh>();
        mesh.text = msgtext;
    }

    /// <summary>
    /// Unparented, at a fixed world position with no rotation.
    /// </summary>
    public void CombatText(string msgtext, Vector3 position)
    {
        
        GameObject ct = Instantiate(CombatTextPrefab.gameObject, position, Quaternion.identity);
        TextMesh mesh = ct.GetComponent<TextMesh>();
        mesh.text = msgtext;
    }

    TextMesh ctTextMesh;

    /// <summary>
    /// Subscribes while enabled and unsubscribes in OnDisable, so the handler is not called on a
    /// disabled or destroyed instance.
    /// </summary>
    public void OnEnable()
    {
       Debug.Log("OnEnable()");
       SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void OnDisable()
    {
        Debug.Log("OnDisable()");

        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // scene index if less than 2 these get run while the persist object isnt in the current scene
        // the persist object will call it when it is loaded again
        Debug.Log("Level Loaded:"+scene.name+":"+mode.ToString());
        // Build indices 2 to 7 are the six levels; any other scene only loads level states and the
        // CSB flag.
        sceneIndex = scene.buildIndex;
        if (scene.buildIndex >= 2 && scene.buildIndex <= 7)
            Init();
        else
            InitGame();

    }

    /// <summary>
    /// Loads level states once per run: the LS string holds one digit per level and defaults to all
    /// zeros, and level 1 is raised to Enabled when it reads as Disabled so one level is always
    /// playable.
    /// </summary>
    public void InitGame()
    {
        // scene index if less than 2 only run once when game is opened

        Time.timeScale = 1;

        if (LevelState == null)
        {
            LevelState = new LevelStates[6];

            string save = PlayerPrefs.GetString("LS", "000000");
            for (int i = 0; i < 6; i++)
            {
                LevelState[i] = (LevelStates)Int32.Parse(save.Substring(i, 1));
            }

          if ( LevelState[0] == 0)
                    LevelState[0] = LevelStates.Enabled;

        }


        // Any stored value other than "0" sets the flag; nothing here clears it.
        if (PlayerPrefs.GetString("CSB", "0") != "0" ) CheatingScumBag = true;
        PlayerPrefs.SetString("CSB", CheatingScumBag ? "1" : "0"); // if exit game while cheating will save that fact


    }


    /// <summary>
    /// Writes one digit per level, e.g. Completed, Enabled and four Disabled give "210000", the
    /// format InitGame reads back.
    /// </summary>
    public void SaveLevelStates()
    {
        if (LevelState != null)
        {
            string state="";
            for (int i = 0; i < LevelState.Length; i++)
            {
                state = state + ((int)LevelState[i]).ToString();
                    
            }

            PlayerPrefs.SetString("LS", state);
            PlayerPrefs.SetString("CSB", CheatingScumBag ? "1" : "0");

        }

    }

    
    /// <summary>
    /// Marks the current level Completed and unlocks the next one only if it is still Disabled;
    /// scene 7 is the last level, so nothing follows it. E.g. in scene 3 entry 1 becomes Completed
    /// and entry 2 goes from Disabled to Enabled. Scenes 0 and 1 change nothing.
    /// </summary>
    public void CompleteLevel()
    {
        if (sceneIndex>1)
        {
            LevelState[sceneIndex - 2] = LevelStates.Completed;
            if (sceneIndex < 7)
                LevelState[sceneIndex - 1] = LevelState[sceneIndex - 1] == LevelStates.Disabled ? LevelStates.Enabled : LevelState[sceneIndex - 1];

            SaveLevelStates();

        }

    }

    public void PlayBlip()
    {
        PlayWav(Blip);
    }

    /// <summary>
    /// A clip plays only while fewer than 8 copies of it and fewer than MaxClips clips overall are
    /// playing; otherwise the request is dropped. Each play starts a coroutine that frees its slot
    /// after the clip's length.
    /// </summary>
    public void PlayWav(AudioClip clip)
    {
        string name = clip.name;

        if (!Clips.ContainsKey(name))
        {
            Clip newClip = new Clip();
            newClip.numberPlaying = 0;
            newClip.length = clip.length;
            Clips.Add(name, newClip);
        }

        if (Clips[name].numberPlaying < 8 && TotalClipsPlaying < MaxClips)
        {

            audioSource.PlayOneShot(clip);
            Clips[name].numberPlaying++;
            TotalClipsPlaying++;
            StartCoroutine(ReduceNumberPlaying(name, Clips[name].length));
            Debug.Log("clip:" + name + ":+:" + Clips[name].numberPlaying);
            Debug.Log("clips:" + TotalClipsPlaying);
        }

    }

    /// <summary>
    /// Real time is used so slots still free up while timeScale is 0. The greater-than-zero check
    /// keeps the counts from going negative.
    /// </summary>
    private IEnumerator ReduceNumberPlaying(string name, float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        if (Clips[name].numberPlaying > 0)
        {
            Clips[name].numberPlaying--;
            TotalClipsPlaying--;
            Debug.Log("clip:" + name + ":-:" + Clips[name].numberPlaying);
        }
    }

    /// <summary>
    /// The alert sound plays through the same source after the toggle, so it is heard only when
    /// sound is turned on.
    /// </summary>
    public void MuteToggle()
    {
        // called from settings
        audioSource.mute = !audioSource.mute;
        MessageAlert("Sound is now " + (audioSource.mute ? "muted." : "on."),true);
    }

}
