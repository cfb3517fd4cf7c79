/*
 * Draws a two-point line from FromObj to ToObj, flattened to z = 0, into both line renderers.
 */
using UnityEngine;

public class BeamControl : MonoBehaviour
{
    public GameObject FromObj;
    public GameObject ToObj;
    public LineRenderer Line;
    public LineRenderer Line1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {


        // Line doubles as a done flag: positions are written in the first frame both ends exist
        // and are not refreshed later, even if the ends move.
        if (Line == null)
        {
            if ((FromObj != null) && (ToObj != null))
            {
                Line = GetComponent<LineRenderer>();
                Vector3[] a = new Vector3[Line.positionCount];
                a[0] = new Vector3(FromObj.transform.position.x, FromObj.transform.position.y, 0f);
                a[1] = new Vector3(ToObj.transform.position.x, ToObj.transform.position.y, 0f);
                Line.SetPositions(a);
                Line1.SetPositions(a);
            }
        }
    }
}
