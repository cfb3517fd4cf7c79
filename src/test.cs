/*
 * Shows Persist's node table debug text on every physics step.
 */
using UnityEngine;
using UnityEngine.UI;


public class test : MonoBehaviour {	
    public Text testtext;

	void FixedUpdate()
    {
        testtext.text = Persist.Instance.NodeTableDebug();
    }
}
