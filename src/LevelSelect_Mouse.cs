/*
 * Makes this object follow the mouse as a world-space cursor on the level select screen, with the
 * system cursor hidden. On start it activates each object whose matching Persist.LevelState entry
 * is Completed. HelpButton toggles the help panel, and EndButton fades to scene 8 through the
 * LevelChanger found at Start.
 */
using UnityEngine;

public class LevelSelect_Mouse : MonoBehaviour
{
    public float zadjust;

    public GameObject hideRD;
    public GameObject hideMP;
    public GameObject hideEB;
    public GameObject hideUFO;
    public GameObject hideFD;
    public GameObject endButton;
    public GameObject helpPanel;

    LevelChanger levelChanger;
    
    void Start()
    {
        Cursor.visible = false;
        levelChanger = FindObjectOfType<LevelChanger>().GetComponent<LevelChanger>();
        EnableDisableStuff();
    }


    void Update()
    {
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The converted depth is replaced with zadjust so the cursor always sits at one fixed z.
        mousePosition.z = zadjust;  // +ve forward

        // Hidden again every frame, not only in Start.
        Cursor.visible = false;
        transform.position = mousePosition;
    }

    /// <summary>
    /// Objects are only switched on here, never off, so anything already active stays active.
    /// </summary>
    void EnableDisableStuff()
    {
        if (Persist.LevelState[1] == Persist.LevelStates.Completed) { hideRD.SetActive(true); }
        if (Persist.LevelState[2] == Persist.LevelStates.Completed) { hideEB.SetActive(true); }
        if (Persist.LevelState[2] == Persist.LevelStates.Completed) { hideMP.SetActive(true); }
        if (Persist.LevelState[3] == Persist.LevelStates.Completed) { hideUFO.SetActive(true); }
        if (Persist.LevelState[4] == Persist.LevelStates.Completed) { hideFD.SetActive(true); }
        if (Persist.LevelState[5] == Persist.LevelStates.Completed) { endButton.SetActive(true); }
    }



    public void HelpButton()
    {
        if (helpPanel.activeSelf == true)
        {
            helpPanel.SetActive(false);
        }
        else
        {
            helpPanel.SetActive(true);
        }
    }

    public void EndButton()
    {
        levelChanger.FadeToLevel(8);
    }
}
