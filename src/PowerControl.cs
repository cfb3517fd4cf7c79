/*
 * Runs one object of the power network: generators fill their own store over time, and other nodes
 * pull power along chains of Link objects that lead to generators. Each object searches its links
 * depth-first as a coroutine, records every route that ends at a finished generator together with
 * the links along it, and sorts the routes shortest first. LoadPower then draws a fixed amount per
 * cycle from generators at route ends, and objects under construction use the same loading until
 * they reach BuildPower. Finishing a build makes Persist flag every game node, whose next Update
 * restarts its search.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;






public class PowerControl: MonoBehaviour
{
    // 1.1 instead of using gameobject.find to find parents etc... we are making links between the nodes!
    // so they can traverse relatively easily along the available paths to find those who require power
    // we improved the algorithm a ton because of these links.

    private const int EXTRA_DIST_TO_SEARCH = 5;

    [Header("Path Settings")]
    public bool PathAutoShow;
    /// <summary>
    /// 1-based index into the sorted route lists; 0 or an out-of-range value highlights nothing.
    /// </summary>
    public int PathToShow;
    public int NumPathsFound;

    private int PrvPathToShow;
    private float autocd;

    [Header("PowerGen Settings")]
    public float GenRate;
    /// <summary>
    /// Seconds between generation steps; LastCycle counts down to the next one.
    /// </summary>
    public float PowerCycle;
    public float TotalPowerGen;

    private float LastCycle;

    [Header("Power Levels")]
    public int Level;
    /// <summary>
    /// Cap for Power, and for generators the amount Persist adds to MaxPowerLevel.
    /// </summary>
    public int MaxPower;

    public float Power;
    [Header("Power Load Settings")]

    public float LoadRate;
    /// <summary>
    /// Seconds between pulls; LoadRate is the amount asked of each generator per pull and also the
    /// low-power threshold for the sprite.
    /// </summary>
    public float LoadCycle;
    private float LastLoadCycle;
    [Header("Sprites")]
    public Sprite LowPowerSprite;
    public Sprite NormalSprite;
    public SpriteRenderer MySprite;

    [Header("Construction Settings")]
    public Transform BuildPrefab;
    /// <summary>
    /// Power needed to finish construction; UpdatePowerUI shows progress against it.
    /// </summary>
    public int BuildPower = 5;
    public bool IsBeingBuilt;
    float TimeToCheck;
    public CircleCollider2D SelectorRadius;

    public int MaxLinks = 1;
    private float calcstart;

    /// <summary>
    /// Each route lists node objects from this object to a generator, both ends included.
    /// </summary>
    private List<List<GameObject>> FoundPaths = new List<List<GameObject>>();
    private List<List<GameObject>> LinkPaths = new List<List<GameObject>>(); // list of links for each solution in founpaths
    /// <summary>
    /// Link objects attached to this node; null entries are skipped everywhere they are read.
    /// </summary>
    public GameObject[] Links;
    /// <summary>
    /// Depth at which the nearest generator was found in the current search; 99 means none found
    /// yet.
    /// </summary>
    int MinPath = 99;
    public TextMesh Text;
    int RecurseCalls;

    private Image EnergyBar;    // white part that grows up and has color code

    /// <summary>
    /// Missing HealthCanvas or EnergyBar children only log the exception and leave the bar null,
    /// which UpdatePowerUI then skips. LastCycle starts at a full cycle, so a generator's first
    /// output comes after PowerCycle seconds. Generators register with Persist before searching;
    /// the other listed tags only search.
    /// </summary>
    void Start()
    {
        try
        {
            EnergyBar = gameObject.transform.Find("HealthCanvas").Find("EnergyBar").GetComponent<Image>();
        } catch (Exception ex)
        {
            Debug.Log(ex.ToString());
        }

        LastCycle = PowerCycle;
        Text.text = name;
        // if power gen add it to the list of known power gens and add its power value to global power levels

        switch (tag)
        {
            case "PowerGen":
                InitPower();
                CalcPaths();
              break;
            case "Node":
                CalcPaths();
                break;
            case "Mine":
                CalcPaths();
                break;
            case "Laser":
                CalcPaths();
                break;
            case "Missile Platform":
                CalcPaths();
                break;
            case "Repair Dock":
                CalcPaths();
                break;
            case "Fighter Dock":
                CalcPaths();
                break;

        }

    }

    /// <summary>
    /// Under construction any tag loads power until it reaches BuildPower; afterwards generators
    /// generate and consumers reload, redoing their search first if flagged. A built Node-tagged
    /// object does nothing here.
    /// </summary>
    void Update()
    {
        UpdatePowerUI();

        if (IsBeingBuilt )
        {
            if (Power >= BuildPower)
            {
                CompleteBuild();
            }
            else
            {
                if (RecalcPath)
                    CalcPaths();
                LoadPower();
            }
        }
        else
        {
            switch (tag)
            {
                case "PowerGen":
                    PowerGen();
                    break;
                case "Mine":
                    if (RecalcPath) CalcPaths();
                    LoadPower();
                    
                    break;
                case "Laser":
                    if (RecalcPath) CalcPaths();
                    LoadPower();
                    break;
                case "Missile Platform":
                    if (RecalcPath) CalcPaths();
                    LoadPower();
                    break;
                case "Repair Dock":
                    if (RecalcPath)
                        CalcPaths();

                    LoadPower();

                    break;
                case "Fighter Dock":
                    if (RecalcPath) CalcPaths();
                    LoadPower();
                    break;
            }
        }

        // Auto-show steps the highlighted route once per second through 1..NumPathsFound and wraps
        // back to 1.
        if (PathAutoShow)
        {
            if (autocd <= 0)
            {
                autocd = 1;
                PathToShow++;
                if (PathToShow > NumPathsFound) PathToShow = 1;
            }
            else
                autocd -= Time.deltaTime;
        }

        if (PrvPathToShow != PathToShow) HighLightPath();

    }

    /// <summary>
    /// Nodes and generators stop drawing power by clearing their routes and zeroing LoadRate and
    /// LoadCycle. Power restarts at 0, so build power does not count as stored power. The last call
    /// makes every node in Persist's list search again, so routes can now pass through or end at
    /// this object.
    /// </summary>
    void CompleteBuild()
    {
        IsBeingBuilt = false;
        Destroy(BuildPrefab.gameObject);
        if (tag == "Node" || tag == "PowerGen")
        {
            FoundPaths.Clear();
            LinkPaths.Clear();
            NumPathsFound = 0;
            LoadCycle = 0;
            LoadRate = 0;
            
        }

        if (tag == "Node")
            Persist.Instance.DelGameNode(transform);

        Power = 0;

        if (tag == "PowerGen")
        {
            Animator anim = gameObject.GetComponent<Animator>();
            anim.enabled = true;

        }

        Persist.Instance.MessageAlert(tag + " is now operational!");
        Persist.Instance.RecalcPathsOnGameNodes();
    }

    void InitPower()
    {
        Persist.Instance.AddPowerStationCalcMaxPowerLevel(transform);
    }

    public void NeedsRecalc()
    {
        RecalcPath = true;
    }

    public bool RecalcPath;


    /// <summary>
    /// Resets the route lists and MinPath before starting a new search from this object at depth 0.
    /// Clearing RecalcPath here lets LoadPower run again while results still arrive.
    /// </summary>
    void CalcPaths()
    {
        calcstart = Time.realtimeSinceStartup;

        FoundPaths = new List<List<GameObject>>();
        LinkPaths = new List<List<GameObject>>();

        RecurseCalls = 0;
        MinPath = 99;
        // The search runs as a coroutine over several frames, so FoundPaths fills in gradually
        // while LoadPower already reads it. An earlier search still running is stopped first, so
        // it adds nothing to the new lists.
        StopAllCoroutines();
        StartCoroutine(RecursePath(gameObject, new List<GameObject>(), 0));
        RecalcPath = false;
    }

    /// <summary>
    /// Builds the matching link list for a route, one link per adjacent pair, so a route of 4 nodes
    /// gets 3 links; a pair with no link found adds null. It lands at the same index as the route
    /// in FoundPaths.
    /// </summary>
    void AddLinksForPath(List<GameObject> Path)
    {
        GameObject previousGameObject = null;

        List<GameObject> LinksForPath = new List<GameObject>();

        foreach (GameObject linkedGameObject in Path)
        {

            if (previousGameObject != null)
            {
                GameObject link = FindLinkBetween(previousGameObject, linkedGameObject);
                LinksForPath.Add(link);

            }

            previousGameObject = linkedGameObject;
        }

        LinkPaths.Add(LinksForPath);
    }

    /// <summary>
    /// Only the first object's links are checked, and names are compared in both directions since a
    /// link has no direction. Returns null when nothing matches.
    /// </summary>
    GameObject FindLinkBetween(GameObject gobj, GameObject gobjt)
    {

        // need to find a link that has these two names as FromObj and ToObj

        PowerControl pwr = gobj.GetComponent<PowerControl>();
        foreach (GameObject g in pwr.Links)
        {
            if (g != null)
            {
                GameObject linkFrom = g.GetComponent<Link>().FromObj;
                GameObject linkTo = g.GetComponent<Link>().ToObj;
                bool matches = DoNamesMatch(linkFrom, gobj) && DoNamesMatch(linkTo, gobjt);

                if (!matches) matches = DoNamesMatch(linkFrom, gobjt) && DoNamesMatch(linkTo, gobj); // the link does not show the link dir.. both ways same link 
                                                                                                     // so if reversed still get it

                if (matches) return g;
            }
        }

        return null;

    }

    bool DoNamesMatch(GameObject g1, GameObject g2)
    {

        if (g1 != null && g2 != null && g1.name == g2.name)
            return true;
        else
            return false;
    }

    /// <summary>
    /// All calls share one GOpath list: each appends its object, explores, then removes it, so
    /// GOpath holds the current route. A finished generator next door ends a route: a copy of the
    /// path plus the generator is stored and MinPath drops to the current depth. Other neighbours
    /// are entered only if not already on the route, not under construction, and depth is below
    /// MinPath plus 5; with MinPath 2, a call at depth 6 still descends but one at depth 7 does
    /// not. Routes never pass through a generator.
    /// </summary>
    IEnumerator RecursePath(GameObject g, List<GameObject> GOpath, int depth)
    {
        GOpath.Add(g);
        RecurseCalls++;

        PowerControl pc = g.GetComponent<PowerControl>();


        foreach (GameObject link in pc.Links)
        {
            if (link != null)
            {
                GameObject directobj = link.GetComponent<Link>().FromObj;

                if (directobj == g)
                    directobj = link.GetComponent<Link>().ToObj;

                if (directobj != null)
                {
                    if (directobj.tag == "PowerGen")
                    {
                        if (!directobj.GetComponent<PowerControl>().IsBeingBuilt)
                        {
                            GOpath.Add(directobj);

                            List<GameObject> foundPath = new List<GameObject>();
                            foreach (GameObject go in GOpath)
                                foundPath.Add(go);

                            FoundPaths.Add(foundPath);

                            AddLinksForPath(foundPath);

                            if (depth < MinPath)
                            {
                                MinPath = depth;
                            }
                            GOpath.Remove(directobj);
                        }

                    }
                    else if (!GOpath.Contains(directobj) && directobj != null && !directobj.GetComponent<PowerControl>().IsBeingBuilt && depth < (MinPath + EXTRA_DIST_TO_SEARCH)) // extra for how far we will search past the shortest route
                    {
                        // Waiting on the nested coroutine runs one branch at a time, which keeps
                        // the shared GOpath consistent.
                        yield return StartCoroutine(RecursePath(directobj, GOpath, depth + 1));
                    }
                }
            }
        }
        GOpath.Remove(g);
        // Each call waits 0.1 s before returning, spreading the search over many frames.
        yield return new WaitForSeconds(.1f);
        NumPathsFound = FoundPaths.Count;

        // Only the root call sorts, shortest route first; both lists reorder by the same index
        // list so each route keeps its links.
        if (depth == 0)
        {
            var sorted = Enumerable.Range(0, FoundPaths.Count)
                     .OrderBy(i => FoundPaths[i].Count)
                     .ToList();

            FoundPaths = sorted.Select(i => FoundPaths[i]).ToList();
            LinkPaths = sorted.Select(i => LinkPaths[i]).ToList();
        }

    }

    /// <summary>
    /// Counts down with frame time and adds GenRate once per cycle, clamped to MaxPower; e.g.
    /// MaxPower 100, Power 95 and GenRate 10 add 5. A full generator lets the cycle pass without
    /// adding.
    /// </summary>
    void PowerGen()
    {

        if (LastCycle > 0) LastCycle -= Time.deltaTime;

        if (LastCycle <= 0)
        {
            LastCycle = PowerCycle;
            if (Power < MaxPower)
            {
                float gen;
                gen = GenRate;
                if (Power + gen > MaxPower)
                {
                    gen = MaxPower - Power;
                }

                Power += (gen);
                TotalPowerGen += (gen);
                Persist.Instance.TotalPowerGen += gen;
                if (Power > MaxPower)
                    Power = MaxPower;

            }

        }

    }
    

    /// <summary>
    /// Indices are 1-based; the links of the route shown before are unhighlighted, then those of
    /// the new one highlighted.
    /// </summary>
    void HighLightPath()
    {
        Debug.Log("highlight path:" + PathToShow);

        // A path number past the current lists (none found yet, or fewer after a new search) is
        // skipped.
        if (PrvPathToShow > 0 && PrvPathToShow <= LinkPaths.Count)
        {
            foreach (GameObject link in LinkPaths[PrvPathToShow - 1])             
            {
                    link.GetComponent<Link>().UnHighlight();
            }


        }

        if (PathToShow > 0 && PathToShow <= LinkPaths.Count)
            foreach (GameObject link in LinkPaths[PathToShow - 1] )
            {
                link.GetComponent<Link>().Highlight();

            }

        PrvPathToShow = PathToShow;
    }

    /// <summary>
    /// While a search is flagged but not started, nothing loads, though the timer keeps running.
    /// Each cycle below MaxPower walks routes shortest first, and Done makes each generator be
    /// asked once even if several routes reach it. With LoadRate 5, a generator holding 3 gives 0
    /// and the next holding 10 gives 5, which meets LoadRate and ends the cycle. A route that
    /// throws is logged and skipped.
    /// </summary>
    void LoadPower()
    {
        if (LastLoadCycle > 0) LastLoadCycle -= Time.deltaTime;

        if (RecalcPath==true) return;

        if (LastLoadCycle <= 0)
        {
            LastLoadCycle = LoadCycle;
            if (Power< MaxPower)
            {
                List<GameObject> Done = new List<GameObject>();

                int j = 0;

                float totalpowerloaded = 0;

                foreach (List<GameObject> Path in FoundPaths)
                {
                    if (!Done.Contains(Path[Path.Count - 1]))
                    {
                        try
                        {


                            // LinkPaths keeps each path's links at the path's own index.
                            int i = FoundPaths.IndexOf(Path);
                            if (i < LinkPaths.Count)
                            {
                                List<GameObject> LinksOnPath = LinkPaths[i];



                                j++;

                                // The last node of each route is its generator.
                                float amountgiven = Path[Path.Count - 1].GetComponent<PowerControl>().GivePower(LoadRate);

                                Power += amountgiven;

                                if (Power > MaxPower) Power = MaxPower;
                                if (amountgiven > 0)
                                {
                                    // Floating text shows only during construction; each non-null
                                    // link on the route animates with the amount.
                                    if (IsBeingBuilt) Persist.Instance.CombatText("+" + amountgiven.ToString("#"), gameObject.transform);

                                    foreach (GameObject link in LinksOnPath)
                                    {
                                        if (link != null)
                                        {
                                            link.GetComponent<Link>().StartAnim(amountgiven);
                                        }
                                    }
                                }

                                totalpowerloaded += amountgiven;

                                if (totalpowerloaded >= LoadRate) return;

                                Done.Add(Path[Path.Count - 1]);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.Log("e:" + j + " : " + LinkPaths.Count + " : " + RecalcPath);

                            Debug.Log(ex.ToString());
                        }


                    }
                }
            }
        }
    }

    /// <summary>
    /// During construction the bar shows progress toward BuildPower, e.g. 3 of 5 gives 0.6, and the
    /// sprite is left alone; otherwise it shows Power over MaxPower and updates the sprite.
    /// </summary>
    void UpdatePowerUI()
    {
        // we changed the power meter bar on a fixed orange bg to a colored pwry meter bar which is fastest and doesnt need horizontal conversion
        // its set at the correct level initially 
        // its the white bar that goes up and down with the amount of power for the object.

        if (EnergyBar != null)
        {
            if (IsBeingBuilt)
            {
                EnergyBar.fillAmount = Power / BuildPower;
                return;
            }

            EnergyBar.fillAmount = Power / MaxPower;

            SetSpriteAccordingToPower();
        }

    }

    /// <summary>
    /// Hands over exactly the requested amount or nothing; a smaller store is never split.
    /// </summary>
    public float GivePower(float PowerRequested)
    {
        if (Power >= PowerRequested)
        {

            Power -= PowerRequested;
            return PowerRequested;
        }

        return 0;

    }

    /// <summary>
    /// Same all-or-nothing rule as GivePower, but reports success instead of the amount.
    /// </summary>
    public bool UsePower(float QtyToUse)
    {
        if (QtyToUse <= Power)
        {
            Power -= QtyToUse;

            return true;
        }

        return false;
    }

    public float ReadPower()
    {
        return Power;
    }

    /// <summary>
    /// Low-power sprite once Power drops below one LoadRate pull; does nothing unless both sprites
    /// are set.
    /// </summary>
    public void SetSpriteAccordingToPower()
    {
        if (LowPowerSprite == null || NormalSprite == null) return;

        if (Power >= LoadRate)
            MySprite.sprite = NormalSprite;
        else
            MySprite.sprite = LowPowerSprite;
    }

}
