/*
 * Drives the player's cursor in a Unity 2D scene: each frame it moves this object to the mouse's
 * world position, zooms and pans the main camera, handles selecting nodes and asteroids with a
 * left click, and runs a placement mode for new buildings. UI buttons call the StartBuild methods
 * to enter placement mode, which sets Building. While Building is set, Update calls
 * StartBuildProcess every frame; that method previews links through HighlightPossibleLinks and, on
 * a click, pays the mineral cost and calls BuildIt. The selection lives in the Selector's parent,
 * which is reparented under the clicked object, and DestroyIt and DestroyTarget read and clear it
 * before removing a node and unhooking its links from their far ends. Shared game state such as
 * minerals, the node list, pooling and path recalculation goes through Persist.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Mouse : MonoBehaviour
{
    /// <summary>
    /// Z depth the cursor object is placed at each frame, replacing the z that ScreenToWorldPoint
    /// returns.
    /// </summary>
    public float zadjust;

    [Header("Prefabs")]
    public Transform NodePrefab;
    public Transform PowerPrefab;
    public Transform MinePrefab;
    public Transform LaserPrefab;
    public Transform MissilePlatformPrefab;
    public Transform HangerPrefab;
    public Transform RepairHangerPrefab;
    public Transform LinkPrefab;

    public Transform UfoPrefab;
    public Transform ScoutPrefab;
    public Transform BomberPrefab;
    public Transform DefenderPrefab;

    public Transform WarpInPrefab;
    public string ExplosionName;

    public Transform Selector;
    public Transform InfoPanel;

    public SpriteRenderer BuildObject;
    public CircleCollider2D BuildCollider;

    public GameObject LevelSummaryCanvas;
    private LevelSummary levelSummary;

    /// <summary>
    /// Prefab currently being placed; non-null means placement mode is active, and Update runs
    /// StartBuildProcess only while it is set.
    /// </summary>
    private Transform Building;
    /// <summary>
    /// Construction effect taken from the chosen prefab's PowerControl.BuildPrefab in StartBuild
    /// and parented to each new node by BuildIt.
    /// </summary>
    private Transform ConstructionBuilding;
    /// <summary>
    /// Cost deducted after each successful placement; it is kept across shift-placements because
    /// StartBuild is not called again.
    /// </summary>
    private int BuildingMineralCost;

    public LineRenderer LineDrawer;
    public LineRenderer SelRange;

    /// <summary>
    /// Cap on preview lines in HighlightPossibleLinks, copied from the chosen prefab's
    /// PowerControl.MaxLinks in StartBuild; it must stay at or below 6, the length of LinkLines.
    /// </summary>
    private int MaxLinks = 1;

    /// <summary>
    /// Fraction of a full turn between circle points in DrawCircle; 0.1 gives 36 degree steps.
    /// </summary>
    public float ThetaScale = 0.1f;
    private int Size;
    private float Theta;

    private Vector3 mouseOrigin;   //Position of cursor when mouse dragging starts
    private bool isPanning;     //Is the camera being panned?

    private float zoom = 8f;             //How zoomed in you can get
    private float panSpeed = 2f;         //How fast the camera pans with the mouse movements

    private float rightBound, leftBound, topBound, bottomBound;

    /// <summary>
    /// Radius given to the cursor's child circle collider on entering placement mode; it bounds
    /// which nodes can be previewed and linked.
    /// </summary>
    private float ConnectRadius = 3.5f;

    /// <summary>
    /// One preview line per potential link; the loops in this class assume exactly six entries.
    /// </summary>
    public LineRenderer[] LinkLines = new LineRenderer[6];
    public Transform Background;
    Vector3 prvCamPos;
    Transform cam;
    float smoothing;

    // Use this for initialization
    void Start()
    {
        cam = Camera.main.transform;
        prvCamPos = cam.position;

        CancelBuild();
        levelSummary = LevelSummaryCanvas.GetComponent<LevelSummary>();
    }

    // Update is called once per frame
    void Update()
    {
        Cursor.visible = false;
        // The cursor object tracks the mouse in world space every frame while the system cursor
        // stays hidden.
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousePos.z = zadjust;
        transform.position = mousePos;

        // Losing every game node fails the level; the check runs every frame, so LevelFail is
        // called on each frame the list stays empty.
        if (Persist.Instance.GameNodes.Count == 0)
        {
            LevelFail();
        }

        // Scrolling up gives a negative step, which shrinks the orthographic size to zoom in. The
        // step scales with the current zoom: a wheel delta of 0.1 changes the size by 1 at zoom 20
        // and by 0.4 at zoom 8.
        float scroll = -Input.GetAxis("Mouse ScrollWheel") * (zoom/2);

        if (scroll != 0f)
        {
            // Clamped so the view stays between orthographic size 8 and 40.
            zoom = Mathf.Clamp(zoom + scroll, 8f, 40f);
            Camera.main.orthographicSize = zoom;
        }

        //Save the position of the mouse when the drag starts
        if (Input.GetMouseButtonDown(2))
        {
            mouseOrigin = Input.mousePosition;
            isPanning = true;
        }

        //Stop panning once the center mouse button is released
        if (!Input.GetMouseButton(2))
        {
            isPanning = false;
        }

        // mouseOrigin is not updated during the drag, so the camera keeps moving every frame by an
        // amount proportional to the cursor's offset from where the middle button was pressed. An
        // offset of a quarter of the screen width moves it 0.5 units per frame along that axis.
        if (isPanning)
        {
            //Grab the current mouse position in pixels and convert to a Viewport point
            //Move the camera in the opposite direction than is was being moved
            Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition - mouseOrigin);
            Vector3 move = new Vector3(pos.x * panSpeed, pos.y * panSpeed, 0);
            Camera.main.transform.Translate(move, Space.Self);
        }


        if (Building != null) //display potential links and possible cost
        {
            // Releasing the right button leaves placement mode; otherwise the preview and the
            // click handling run this frame.
            if (Input.GetMouseButtonUp(1))
            {
                CancelBuild();
            }
            else
            {
                StartBuildProcess(mousePos);
            }
        }

        // A click on a UI element, such as the destroy button, keeps the selection.
        if (Input.GetMouseButtonUp(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            // A zero-direction raycast acts as a point test at the clicked world position, limited
            // to the Nodes and Asteroid layers; the one-slot buffer keeps only the first hit.
            Vector2 HitPosition = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y);

            RaycastHit2D[] results = new RaycastHit2D[1];
            ContactFilter2D filter = new ContactFilter2D
            {
                useLayerMask = true,
                layerMask = LayerMask.GetMask(new[] { "Nodes", "Asteroid" })
            };

                        var objects = Physics2D.Raycast(HitPosition, Vector2.zero, filter, results);
            if (objects > 0)
            {
                Persist.Instance.PlayBlip();

                // The selector's parent is attached to the hit object without keeping its world
                // position, so it sits at the object's origin and follows it; DestroyIt later
                // finds the selection as Selector.parent.parent.
                Selector.parent.SetParent(results[0].transform, false);
                PowerControl pc = results[0].transform.GetComponentInChildren<PowerControl>();
                if ((pc != null) && (pc.SelectorRadius != null))
                {
                    SelRange.gameObject.SetActive(true);
                    // The range ring is drawn at the selected building's selector radius; objects
                    // without a PowerControl or a SelectorRadius get no ring.
                    DrawCircle(SelRange, pc.SelectorRadius.radius);
                }
                else
                {
                    SelRange.gameObject.SetActive(false);
                }
                Selector.parent.gameObject.SetActive(true);
                InfoPanel.GetComponentInChildren<InfoPanel>().UpdateValues(results[0].transform);
                InfoPanel.gameObject.SetActive(true);
            }
            else
            {
                // Clicking empty space detaches and hides the selector and hides the info panel.
                Selector.parent.SetParent(null, false);
                Selector.parent.gameObject.SetActive(false);
                InfoPanel.gameObject.SetActive(false);
            }
        }

        // Debug keys, active only when Persist's cheat flag is set: 1 to 4 spawn one enemy of each
        // type, 5 and 6 start waves, M adds 500 minerals and F fails the level.
        if (Persist.Instance.CheatingScumBag)
        {
            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                for (int i=0; i<1;i++)
                {
                    Spawn(UfoPrefab);
                }
            }
            if (Input.GetKeyUp(KeyCode.Alpha2))
            {
                for (int i = 0; i < 1; i++)
                {
                    Spawn(ScoutPrefab);
                }
            }
            if (Input.GetKeyUp(KeyCode.Alpha3))
            {
                for (int i = 0; i < 1; i++)
                {
                    Spawn(BomberPrefab);
                }
            }
            if (Input.GetKeyUp(KeyCode.Alpha4))
            {
                for (int i = 0; i < 1; i++)
                {
                    Spawn(DefenderPrefab);
                }
            }
            if (Input.GetKeyUp(KeyCode.Alpha5))
            {
                StartCoroutine(SpawnWave(ScoutPrefab,1,10));
            }
            if (Input.GetKeyUp(KeyCode.Alpha6))
            {
                StartCoroutine(SpawnWave(ScoutPrefab, 2, 50));
            }
            if (Input.GetKeyUp(KeyCode.M))
            {
                Persist.Instance.Minerals += 500;
            }
            if (Input.GetKeyUp(KeyCode.F))
            {
                LevelFail();
            }
        }

        if (Input.GetKeyUp(KeyCode.S))
        {
            Persist.Instance.MuteToggle();
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            LevelSummaryCanvas.SetActive(true);
        }
        prvCamPos = cam.position;
    }
    private void LevelFail()
    {
        levelSummary.FailLevel();
    }
    /// <summary>
    /// Coroutine that spawns howmany pooled scouts one at a time. Wave 1 places them in the box x
    /// 40 to 50, y 20 to 30, 0.2 seconds apart; wave 2 places them across x -30 to 30, y -15 to 15,
    /// 0.1 seconds apart; any other index spawns nothing. WaitForSeconds uses scaled time, so the
    /// pause and speed buttons also change the wave's pacing.
    /// </summary>
    IEnumerator SpawnWave(Transform EnemyPrefab, int WaveIndex, int howmany)
    {
        switch (WaveIndex)
        {
            case 1:
                for (int i = 0; i < howmany; i++)
                {
                    Vector3 Final = new Vector3(Random.value * 10 + 40, Random.value * 10 + 20, -1);
                    Persist.Instance.objectPooler.SpawnFromPool(ScoutPrefab.name, Final, ScoutPrefab.rotation);
                    yield return new WaitForSeconds(0.2f);
                }
                break;
            case 2:
                for (int i = 0; i < howmany; i++)
                {
                    Vector3 Final = new Vector3(Random.value * 60 - 30, Random.value * 30 - 15, -1);
                    Persist.Instance.objectPooler.SpawnFromPool(ScoutPrefab.name, Final, ScoutPrefab.rotation);
                    yield return new WaitForSeconds(0.1f);
                }
                break;
        }
    }
    /// <summary>
    /// Spawns one pooled copy of the prefab, looked up by the prefab's name, at a random point with
    /// x in -30 to 30 and y in -15 to 15, at z -1.
    /// </summary>
    private void Spawn(Transform EnemyPrefab)
    {
        Vector3 Final = new Vector3(Random.value * 60 - 30, Random.value * 30 - 15, -1);
        Persist.Instance.objectPooler.SpawnFromPool(EnemyPrefab.name, Final, EnemyPrefab.rotation);
    }

    /// <summary>
    /// Runs on every frame of placement mode. It refreshes the link preview, and on a left-button
    /// release that is not over UI it checks minerals, then clearance, then builds and deducts the
    /// cost. The collider array from the preview is passed to BuildIt, so links are made from the
    /// same nearest-first list the preview used.
    /// </summary>
    private void StartBuildProcess(Vector3 mouselocation)
    {
        Collider2D[] colliders = HighlightPossibleLinks();

        if (Input.GetMouseButtonUp(0))
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                if (BuildingMineralCost <= Persist.Instance.Minerals)
                {
                    if (ClearToBuild())
                    {
                        Persist.Instance.PlayBlip();
                        BuildIt(mouselocation, colliders);
                        // The cost is deducted after BuildIt; BuildIt may clear Building but
                        // leaves BuildingMineralCost unchanged.
                        Persist.Instance.Minerals -= BuildingMineralCost;
                    }
                    else
                    {
                        Persist.Instance.MessageAlert("There's something in the way!", false);
                    }
                }
                else
                {
                    Persist.Instance.MessageAlert("Not enough minerals!", false);
                }
            }
        }
    }
    /// <summary>
    /// Leaves placement mode and clears the ghost sprite, the range circle and all six preview
    /// lines; Start calls it so the scene opens outside placement mode.
    /// </summary>
    private void CancelBuild()
    {
        Building = null;
        BuildObject.sprite = null;
        LineDrawer.positionCount = 0;
        for(int i=0; i<6;i++)
        {
            LinkLines[i].positionCount = 0;
        }
    }
    /// <summary>
    /// Building is allowed only when BuildCollider, sized in StartBuild, overlaps nothing on the
    /// Nodes, Asteroid or UI layers. A one-slot buffer is enough because only a zero or nonzero
    /// count matters.
    /// </summary>
    private bool ClearToBuild()
    {


        Collider2D[] colliders = new Collider2D[1];
        ContactFilter2D filter = new ContactFilter2D
        {
            useLayerMask = true,
            layerMask = LayerMask.GetMask(new[] { "Nodes", "Asteroid","UI" })
        };

        int objects = BuildCollider.OverlapCollider(filter, colliders);

        return objects == 0;
    }

    /// <summary>
    /// Places the building at the cursor and links it to nearby nodes. The construction effect is
    /// created at (0, 0, -1.2) and then parented without keeping its world position, so that value
    /// becomes its offset from the new node. With Building named Laser and NextNodeNumber 7, the
    /// effect is named _Laser7 and the node Laser7, and the counter becomes 8.
    /// </summary>
    private void BuildIt(Vector3 pos, Collider2D[] colliders)
    {
        // The construction effect and the node both read NextNodeNumber before it is incremented,
        // so they end up with the same number.
        Transform Construction = Instantiate(ConstructionBuilding, new Vector3(0, 0, -1.2f), Quaternion.identity);//just an eye candy
        Construction.name = "_" + Building.name + Persist.Instance.NextNodeNumber.ToString();

        //Construct Actual Node
        pos.z = -1f;
        Transform NewObj = Instantiate(Building, pos, Quaternion.identity);
        NewObj.name = Building.name + Persist.Instance.NextNodeNumber++.ToString();

        PowerControl pcscript = NewObj.GetComponent<PowerControl>();
        pcscript.SetSpriteAccordingToPower();
        pcscript.IsBeingBuilt = true;
        if (Persist.Instance.MaxPowerLevel == 0)//if no node had a power yet this has to set it or else none of the outer nodes connect.
        {
            pcscript.BuildPower = 0;
        }
        pcscript.BuildPrefab = Construction;
        Construction.SetParent(NewObj, false);

        // The node is registered before its links exist; paths are recalculated only at the end of
        // this method.
        Persist.Instance.AddGameNode(NewObj);
        //Build Child Links;
        if (colliders.Length>0)
        {
            List<GameObject> olinks = new List<GameObject>();
            // colliders is sorted nearest first with empty slots at the end, so links go to the
            // closest eligible nodes. A new plain Node may link to anything on the Nodes layer, a
            // PowerGen to anything but another PowerGen, and any other building only to Node or
            // PowerGen targets.
            foreach (Collider2D c in colliders)//if typeis powergen only nodes, and vice-versa
            {
                if (c != null)
                {
                    bool addit = false;
                    switch (Building.tag)
                    {
                        case "Node":
                            addit = true;
                            break;
                        case "PowerGen":
                            if (c.tag == "PowerGen")
                            {
                                break;
                            }
                            addit = true;
                            break;
                        default:
                            if (c.tag == "Node" || c.tag == "PowerGen")
                            {
                                addit = true;
                            }
                            break;
                    }
                    if (addit)
                    {
                        // A link is made only if the far node still has a free slot. The new Link
                        // is appended to the far node's array by copying that array into a list,
                        // and the loop stops once the new building reaches its own MaxLinks.
                        if (c.GetComponent<PowerControl>().Links.Length < c.GetComponent<PowerControl>().MaxLinks)
                        {
                            pos.z = 1f;
                            GameObject go = Instantiate(LinkPrefab, pos, Quaternion.identity).gameObject;
                            go.name = LinkPrefab.name + Persist.Instance.NextLinkNumber++.ToString();
                            go.GetComponent<Link>().FromObj = NewObj.gameObject;
                            go.GetComponent<Link>().ToObj = c.gameObject;
                            olinks.Add(go);//add the link prefab to the new game object
                            List<GameObject> tmpc = new List<GameObject>(c.GetComponent<PowerControl>().Links);
                            tmpc.Add(go);
                            c.GetComponent<PowerControl>().Links = tmpc.ToArray();//also add it to the far game object;
                            if (olinks.Count >= Building.GetComponent<PowerControl>().MaxLinks)
                            {
                                break;
                            }
                        }
                    }

                }

            }
            // The new node's Links array holds only the links made here.
            pcscript.Links = olinks.ToArray();
        }

        // Holding left shift keeps placement mode, so the same building and cost stay selected for
        // further clicks.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            // Only the link preview is refreshed; the next placement waits for the next click.
            HighlightPossibleLinks();
        }else
        {
            // Otherwise placement mode ends with the same resets as CancelBuild.
            Building = null;
            BuildObject.sprite = null;
            LineDrawer.positionCount = 0;
            for (int i = 0; i < 6; i++)
            {
                LinkLines[i].positionCount = 0;
            }
        }
        // Paths are recalculated after both ends' link arrays are updated.
        Persist.Instance.RecalcPathsOnGameNodes();
    }
    /// <summary>
    /// Removes the selected object when the UI destroy button is clicked. The selection is
    /// Selector.parent.parent, because Update parents the selector's parent under the clicked
    /// object; asteroids are refused with a message. The selector is moved back under this cursor
    /// before removal so it is not destroyed with the target. A pooled explosion is shown for one
    /// second, minerals are refunded by tag and position, and DestroyTarget does the rest.
    /// </summary>
    private void DestroyIt()
    {
        if (!Selector.gameObject.activeInHierarchy) { return; }
        //Convert Parented Node to independent
        if (Selector.parent.parent.gameObject.tag==("Asteroid"))
        {
            Persist.Instance.MessageAlert("Err, no!", false);
            return;
        }

        GameObject dest = Selector.parent.parent.gameObject; 
        Selector.parent.SetParent(transform, false);
        Selector.parent.gameObject.SetActive(false);
        InfoPanel.gameObject.SetActive(false);

        GameObject Explosion = Persist.Instance.objectPooler.SpawnFromPool(ExplosionName, dest.transform.position, Quaternion.identity);
        Persist.Instance.objectPooler.Despawn(Explosion, 1f);

        Persist.Instance.RefundMinerals(dest.tag, dest.transform.position);

        DestroyTarget(dest);
    }

    /// <summary>
    /// Removes any node, selected or not. If the target holds the selector, the selector is moved
    /// back under this cursor and hidden first. Each of the target's links is removed from the
    /// other endpoint's Links, which drops every link there that names the target at either end,
    /// and then the link itself is destroyed. Endpoints are matched by object name, so node names
    /// must be unique. A PowerGen target also notifies Persist; the node is then unregistered,
    /// counted as a kill and destroyed, and paths are recalculated.
    /// </summary>
    public void DestroyTarget(GameObject todel)//only really used for destroying nodes that aren't selected.
    {
        if (Selector.parent.parent != null)
        {
            if (Selector.parent.parent.gameObject == todel)
            {
                Selector.parent.SetParent(transform, false);
                Selector.parent.gameObject.SetActive(false);
                InfoPanel.gameObject.SetActive(false);
            }
        }
        PowerControl pc = todel.GetComponent<PowerControl>();
        if (pc!=null)
        {
            foreach (GameObject link in pc.Links)
            {
                GameObject f = link.GetComponent<Link>().FromObj;
                GameObject t = link.GetComponent<Link>().ToObj;
                GameObject far = (f.name == todel.name) ? t : f;
                List<GameObject> tmpc = new List<GameObject>(far.GetComponent<PowerControl>().Links);
                List<GameObject> newc = new List<GameObject>();
                foreach (GameObject l in tmpc)
                {
                    GameObject lf = l.GetComponent<Link>().FromObj;
                    GameObject lt = l.GetComponent<Link>().ToObj;
                    if (lf.name != todel.name && lt.name != todel.name)
                    {
                        newc.Add(l);
                    }
                }
                far.GetComponent<PowerControl>().Links = newc.ToArray();
                link.GetComponent<Link>().DestroyLink();
            }
        }
        if (todel.tag == "PowerGen")
        {
            Persist.Instance.PowerStationDestroyed(todel.transform);
        }
        Persist.Instance.DelGameNode(todel.transform);
        Persist.Instance.AddKill(todel.tag);
        Destroy(todel);
        Persist.Instance.RecalcPathsOnGameNodes();
    }

/// <summary>
/// Fills the line renderer with points on a circle around (0, 0). With ThetaScale 0.1 it makes 12
/// points 36 degrees apart, starting at 36 degrees; 12 steps span 432 degrees, so the last points
/// overlap the first and close the ring.
/// </summary>
private void DrawCircle(LineRenderer LR, float radius)
    {
            Theta = 0f;
            Size = (int)((1f / ThetaScale) + 2f);

            LR.positionCount = Size;
            for (int i = 0; i < Size; i++)
            {
                Theta += (2.0f * Mathf.PI * ThetaScale);
                float x = radius * Mathf.Cos(Theta);
                float y = radius * Mathf.Sin(Theta);
                LR.SetPosition(i, new Vector3(x, y, 0));
            }
    }

    Distcomp s_distcompare = new Distcomp();
    /// <summary>
    /// Orders colliders by squared distance from transform, nearest first, with nulls after all
    /// real colliders. transform must be set before each sort, which HighlightPossibleLinks does.
    /// Squared distance gives the same order without a square root.
    /// </summary>
    public class Distcomp : Comparer<Collider2D>
    {
        public Transform transform;
        public override int Compare(Collider2D a, Collider2D b)
        {
            if (a == null && b == null)
            {
                return 0;
            }

            if (a == null)
            {
                return 1;
            }

            if (b == null)
            {
                return -1;
            }

            Vector3 toA = (transform.position - a.transform.position);
            float sqrDistA = toA.sqrMagnitude;

            return sqrDistA.CompareTo((transform.position - b.transform.position).sqrMagnitude);
        }
    }

    /// <summary>
    /// Redraws the link preview and returns the nearby nodes. It queries the cursor's child circle
    /// collider, whose radius StartBuild sets to ConnectRadius, for up to 30 colliders on the Nodes
    /// layer. It sorts the whole array so the hits come first, nearest to farthest, then draws a
    /// line to each eligible node that has a free link slot until MaxLinks lines are shown.
    /// Eligibility follows the same tag rules as BuildIt, and unused slots of the returned array
    /// stay null.
    /// </summary>
    private Collider2D[] HighlightPossibleLinks()
    {
        Collider2D[] colliders = new Collider2D[30];
        CircleCollider2D BC = GetComponentInChildren<CircleCollider2D>();

        ContactFilter2D filter = new ContactFilter2D
        {
            useLayerMask = true,
            layerMask = LayerMask.GetMask(new[] {"Nodes" })
    };

        for (int i=0;i<6;i++)
        {
            LinkLines[i].positionCount = 0;
        }

        var objects = BC.OverlapCollider(filter, colliders);
        if (objects > 0)
        {
            s_distcompare.transform = transform;
            System.Array.Sort<Collider2D>(colliders, s_distcompare);

            int idx = 0;
            for (int i = 0; i < objects; i++)
            {
                bool addit = false;
                switch (Building.tag)
                {
                    case "Node":
                        addit = true;
                        break;
                    case "PowerGen":
                        if (colliders[i].tag == "PowerGen")
                        {
                            break;
                        }
                        addit = true;
                        break;
                    default:
                        if (colliders[i].tag == "Node" || colliders[i].tag == "PowerGen")
                        {
                            addit = true;
                        }
                        break;
                }
                if (addit)
                {
                    if (colliders[i].GetComponent<PowerControl>().Links.Length < colliders[i].GetComponent<PowerControl>().MaxLinks)
                    {
                        LinkLines[idx].positionCount = 2;
                        LinkLines[idx].SetPositions(CalcLinkLine(colliders[i].transform));
                        idx++;
                    }
                    if (idx>= MaxLinks)
                    {
                        break;
                    }
                }
            }
            for (int i = idx; i < 6; i++)
            {
                LinkLines[i].positionCount = 0;
            }
        }
        return colliders;
    }
    /// <summary>
    /// Returns the line's endpoints as offsets from the cursor with z 0: with the cursor at (2, 3)
    /// and a node at (5, 7), the line runs from (0, 0, 0) to (3, 4, 0).
    /// </summary>
    Vector3[] CalcLinkLine(Transform lineEnd)
    {
        return new[] {new Vector3(0, 0, 0), new Vector3(lineEnd.position.x-transform.position.x, lineEnd.position.y -transform.position.y, 0)};
    }
    
    /// <summary>
    /// Entry point for the UI destroy button; the raycast in Update ignores clicks over UI, so the
    /// selection is still in place when this runs.
    /// </summary>
    public void DestroyButton()
    {
        DestroyIt();
    }
    /// <summary>
    /// Each button enters placement mode with a fixed mineral cost: node 5, power 50, mine 40,
    /// laser 75, missile platform 90, and 150 for both hangars.
    /// </summary>
    public void StartBuildNode()
    {
        StartBuild(NodePrefab,5);
    }
    public void StartBuildPower()
    {
        StartBuild(PowerPrefab, 50);
    }
    public void StartBuildMine()
    {
        StartBuild(MinePrefab, 40);
    }
    public void StartBuildLaser()
    {
        StartBuild(LaserPrefab, 75);
    }
    public void StartBuildMissilePlatform()
    {
        StartBuild(MissilePlatformPrefab, 90);
    }
    public void StartBuildHanger()
    {
        StartBuild(HangerPrefab, 150);
    }
    public void StartBuildRepairHanger()
    {
        StartBuild(RepairHangerPrefab, 150);
    }


    /// <summary>
    /// Enters placement mode for the prefab, which must carry PowerControl, CircleCollider2D and
    /// SpriteRenderer components. Calling it again while placing replaces the current choice.
    /// </summary>
    public void StartBuild(Transform BuildItem,int MineralCost)
    {
        MaxLinks = BuildItem.GetComponent<PowerControl>().MaxLinks;
        Building = BuildItem;
        ConstructionBuilding = BuildItem.GetComponent<PowerControl>().BuildPrefab;
        BuildingMineralCost = MineralCost;

        // The clearance area is the prefab's collider radius times 4 for a Node and times 1.5
        // otherwise: a radius of 0.5 gives 2 or 0.75.
        BuildCollider.radius = BuildItem.GetComponent<CircleCollider2D>().radius*((BuildItem.tag=="Node")?4:1.5f);

        BuildObject.sprite = BuildItem.GetComponent<SpriteRenderer>().sprite; 
        
        // The connection collider and its drawn outline both use ConnectRadius, 3.5 units.
        GetComponentInChildren<CircleCollider2D>().radius = ConnectRadius;
        DrawCircle(LineDrawer, ConnectRadius);

        Persist.Instance.MessageAlert("Select position to build a " + BuildItem.name, false);
    }

    /// <summary>
    /// Time scale 0 stops physics and scaled time, including the WaitForSeconds in SpawnWave.
    /// Update is still called, so the cursor, camera and building keep working.
    /// </summary>
    public void TimePause()
    {
        Time.timeScale = 0f;
    }

    /// <summary>
    /// The half-speed, normal and double-speed buttons set Time.timeScale to 0.5, 1 and 2.
    /// </summary>
    public void TimeSlow()
    {
        Time.timeScale = 0.5f;
    }

    public void TimeNormal()
    {
        Time.timeScale = 1f;
    }
    public void TimeFast()
    {
        Time.timeScale = 2f;
    }
}
