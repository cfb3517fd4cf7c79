/*
 * Shows frame rate in an on-screen label, sampled by a coroutine that waits in real time so it
 * keeps running when the time scale changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Fps : MonoBehaviour
{
    private string label = "";
    private float count;

    IEnumerator Start()
    {
        GUI.depth = 2;
        while (true)
        {
            if (Time.timeScale == 1)
            {
                yield return new WaitForSecondsRealtime(0.1f);
                // A single-frame reading: a deltaTime of 0.02 s shows 50.
                count = (1 / Time.deltaTime);
                label = "FPS :" + Mathf.Round(count);
            }
            else
            {
                label = "Pause";
            }
            yield return new WaitForSecondsRealtime(0.5f);
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(5, 40, 100, 25), label);
    }
}
