/*
 * Refreshes the HUD texts and the power bar from the shared Persist singleton once per second,
 * starting one second after Start, and registers its transform with Persist.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    public Text MineralText;
    public Text PowerText;
    public Text TimeText;
    public Text GenRateText;
    public Text ScoreText;
    public Image PowerBar;

    // Use this for initialization
    void Start()
    {
        Persist.Instance.UI = transform;
        InvokeRepeating("UpdateUI", 1, 1f);
    }

    void UpdateUI()
    {
        PowerBar.fillAmount = Persist.Instance.GetPowerLevel() / Persist.Instance.MaxPowerLevel;
        PowerText.text = "/ " + Persist.Instance.MaxPowerLevel.ToString("##0");
        GenRateText.text = Persist.Instance.PowerGenRate.ToString("##0") + "/pc";
        MineralText.text = Persist.Instance.Minerals.ToString("##0");
        // Elapsed time is cut to whole seconds and hours are dropped. For example, 125.7 s shows
        // 02:05, and 3725 s also shows 02:05.
        TimeText.text = TimeSpan.FromSeconds((int)Time.timeSinceLevelLoad).ToString(@"mm\:ss");
        ScoreText.text = Persist.Instance.score.ToString("##0");
    }
}
