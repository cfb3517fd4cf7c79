using UnityEngine;

public class Link : MonoBehaviour
{
    // public vars
    public GameObject FromObj;
    public GameObject ToObj;
    public LineRenderer Line;

    // private vars
    private Animator anim;
    /// <summary>
    /// Cleared at the start of each Update, so GetLinkUsed only reports SetLinkUsed calls made
    /// since this link's last Update.
    /// </summary>
    private bool LinkUsed;
    private Color _sc, _ec;
    private float _widmul;

    private float StartTime;
    private float Gained;
    public float GainRate;

    //-------------------------------------------------- Link Init
    void Start()
    {
        transform.position = Vector3.zero;

        _sc = Line.startColor;
        _ec = Line.endColor;
        _widmul = Line.widthMultiplier;

        anim = GetComponent<Animator>();

        StartTime = Time.realtimeSinceStartup;
    }



    //-------------------------------------------------- Link Update
    void Update()
    {
        LinkUsed = false;
        if ((FromObj != null) && ToObj != null) 
        {
            // The line needs at least two positions; only the first two are filled, and any others
            // stay at the origin.
            Vector3[] pts = new Vector3[Line.positionCount];
            pts[0] = new Vector3(FromObj.transform.position.x, FromObj.transform.position.y, 0);
            pts[1] = new Vector3(ToObj.transform.position.x, ToObj.transform.position.y, 0);
            Line.SetPositions(pts);

            // for PlasmaBeam, need to position the anim at the center
            Transform obj = transform.GetChild(0);
            // Midpoint of the two x values: for 2 and 10, (10 - 2) / 2 + 2 = 6; y is found the
            // same way.
            float x = (Mathf.Max(FromObj.transform.position.x, ToObj.transform.position.x) - Mathf.Min(FromObj.transform.position.x, ToObj.transform.position.x)) / 2 + Mathf.Min(FromObj.transform.position.x, ToObj.transform.position.x);
            float y = (Mathf.Max(FromObj.transform.position.y, ToObj.transform.position.y) - Mathf.Min(FromObj.transform.position.y, ToObj.transform.position.y)) / 2 + Mathf.Min(FromObj.transform.position.y, ToObj.transform.position.y);
            obj.position = new Vector3(x, y, -2);

            anim = GetComponent<Animator>();
        }
    }

    

    /// <summary>
    /// Links two objects on screen. Each frame it draws a line between FromObj and ToObj, flattened
    /// to z 0, and keeps its first child at their midpoint. Other code can mark the link as used
    /// within a frame, play its pulse animation while recording transferred power as an average
    /// rate, and highlight it green. Removal happens in two steps: a destroy animation first, then
    /// the object itself.
    /// </summary>
    public void StartAnim(float PowerTrans)
    {   
        // set/reset and start animation
        anim.Play("link");

        if (PowerTrans > 0)
        {
            Gained += PowerTrans;
            // Running average since Start in real time, so the time scale has no effect: 30 power
            // over 10 seconds gives 3.
            GainRate = Gained / (Time.realtimeSinceStartup - StartTime);
        }
    }

    public void Highlight()
    {
        Line.startColor = Color.green;
        Line.endColor = Color.green;
    }

    public void UnHighlight()
    {
        // Restores the colours captured in Start.
        Line.startColor = _sc;
        Line.endColor = _ec;
    }


    //-------------------------------- manage cycle state
    public bool GetLinkUsed()
    {
        return LinkUsed;
    }
    public void SetLinkUsed()
    {
        LinkUsed = true;
    }


    //-------------------------------- destroy a link
    public void DestroyLink()
    {
        // This only starts the animation; the object remains until DestroyLinkGameObject is
        // called.
        anim.Play("link_destroy");
    }
    public void DestroyLinkGameObject()
    {
        Destroy(gameObject);
    }

}
