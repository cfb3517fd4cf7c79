/*
 * Pauses the game while this summary panel is shown. OnEnable stores the current time scale, sets
 * it to zero and fills two text columns with figures from Persist. Resume hides the panel and
 * restores the stored scale, and Escape does the same only while the resume button is showing.
 * FailLevel hides that button and shows the panel, so the run can then only be left through
 * RestartLevel or RTM.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelSummary : MonoBehaviour
{
    public Text col1;
    public Text col2;

    public LevelChanger levelChanger;
    public Text toptitle;
    public GameObject resumeButton;
    public Text rtmMButtonLabel;

    float prvTimeScale;

    void Start()
    {

    }

    public void OnEnable()
    {
        // Saved before pausing so Resume returns to whatever scale was in effect, not always 1.
        prvTimeScale = Time.timeScale;
        Time.timeScale = 0;

        //Time taken| score
        //ship kills $,$,$
        //node $,$,$
        //totals


        string c1txt = "SHIP KILLS" + "\n";
        // Only the figures and section headings go into these strings, one line each, in a fixed
        // order.
        c1txt += Persist.Instance.GetKills("Enemy Scout") + "\n";
        c1txt += Persist.Instance.GetKills("Enemy Bomber") + "\n";
        c1txt += Persist.Instance.GetKills("Enemy UFO") + "\n\n";

        c1txt += "SHIP LOSES\n";
        c1txt += Persist.Instance.GetKills("HomeShip") + "\n";
        c1txt += Persist.Instance.GetKills("Repair Drone") + "\n\n";

        c1txt += "STATS\n";
        // Whole seconds as minutes and seconds, for example 125.7 s gives 02:05; the minutes field
        // wraps after an hour.
        c1txt += TimeSpan.FromSeconds((int)Time.timeSinceLevelLoad).ToString(@"mm\:ss") + "\n";
        c1txt += Persist.Instance.score.ToString() + "\n";
        col1.text = c1txt;


        string c2txt = "NODE LOSES\n";
        c2txt += Persist.Instance.GetKills("Node") + "\n";
        c2txt += Persist.Instance.GetKills("PowerGen") + "\n";
        c2txt += Persist.Instance.GetKills("Mine") + "\n";
        c2txt += Persist.Instance.GetKills("Laser") + "\n";
        c2txt += Persist.Instance.GetKills("Missile Platform") + "\n";
        c2txt += Persist.Instance.GetKills("Fighter Dock") + "\n";
        c2txt += Persist.Instance.GetKills("Repair Dock") + "\n\n";

        c2txt += "TOTALS" + "\n";
        c2txt += Persist.Instance.TotalMinerals.ToString() + "\n";
        // The ##0 format rounds to a whole number and always shows at least one digit.
        c2txt += Persist.Instance.TotalPowerGen.ToString("##0") + "\n";
        col2.text = c2txt;

        // When the level was completed, the return button is relabelled.
        if (Persist.Instance.levelJustCompleted)
        {
            rtmMButtonLabel.text = "COMPLETE LEVEL";
        }
    }


    private void Update()
    {
        // Update still runs with time scale at zero, so Escape works while paused.
        if (Input.GetKeyUp(KeyCode.Escape) == true)
        {
            if (resumeButton.activeSelf == true)
            {
                Resume();
            }
        }
    }


    //-------------------------------- Button Controls

    public void Resume()
    {
        this.gameObject.SetActive(false);
        Time.timeScale = prvTimeScale;
    }

    public void RestartLevel()
    {
        levelChanger.FadeToLevel(Persist.Instance.sceneIndex);
    }

    public void RTM()
    {
        levelChanger.FadeToLevel(1);
    }

    public void FailLevel()
    {
        // The title is left as it is when the level was already completed.
        if (!Persist.Instance.levelJustCompleted)
        {
            toptitle.text = "Level Failed!";
        }

        this.resumeButton.SetActive(false);
        this.gameObject.SetActive(true);
    }
}
