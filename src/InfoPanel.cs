/*
 * Fills a details panel for the selected object. UpdateValues stores the source, titles the panel
 * with its tag and picks by tag which components to read, writing matching newline-separated
 * Values and Labels texts. Update repeats the call each frame while a source is held, so the
 * figures stay live.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanel : MonoBehaviour
{
    public Transform _Source;

    public Text Title;
    public Text Values;
    public Text Labels;

    /// <summary>
    /// These fields keep their values between calls, so a branch whose component is absent prints
    /// figures from the previous read.
    /// </summary>
    int level;
    float power;
    float maxpower;
    float totgen;

    float weaponcd;
    float weapondamage;
    float weaponenergy;

    int bays;
    int ships;
    float launchcd;

    private string s = "";

    private void Update()
    {
        if (_Source != null)
        {
            UpdateValues(_Source);
        }
    }

    public void UpdateValues(Transform Source)
    {
        // A null argument leaves _Source and all texts as they were.
        if (Source != null)
        {
            _Source = Source;
            Title.text = Source.tag;
            switch (Source.tag)
            {
                case "Asteroid":
                    Asteroid a = Source.GetComponent<Asteroid>();
                    if (a != null)
                    {
                        // The power fields are reused as holders here: initial minerals goes on
                        // the first row, remaining minerals on the second.
                        power = a.InitialMinerals;
                        maxpower = a.MineralsAvailable;
                        s = power.ToString("0") + "\n" + maxpower.ToString("0");
                        Values.text = s;
                        Labels.text = "Minerals:\nRemaining:";
                    }
                    break;
                case "PowerGen":
                    PowerControl p = Source.GetComponent<PowerControl>();
                    if (p != null)
                    {
                        level = p.Level;
                        power = p.Power;
                        maxpower = p.MaxPower;
                        totgen = p.TotalPowerGen;
                        // ToString("0") rounds to whole numbers, e.g. Power 12.6, MaxPower 50 and
                        // TotalPowerGen 300 show "13/50" and "300".
                        s = power.ToString("0") + "/" + maxpower.ToString("0") + "\n" + totgen.ToString("0");
                        Values.text = s;
                        Labels.text = "Power:\nTotal:";
                    }
                    break;
                case "Node":
                    // Nodes clear both texts, leaving only the title.
                    Values.text = "";
                    Labels.text = "";
                    break;
                case "Laser":
                case "Missile Platform":
                    PowerControl p2 = Source.GetComponent<PowerControl>();
                    WeaponControl w = Source.GetComponent<WeaponControl>();
                    if (p2 != null)
                    {
                        level = p2.Level;
                        power = p2.Power;
                        maxpower = p2.MaxPower;
                    }
                    if (w != null)
                    {
                        weaponcd = w.ShootCD;
                        weapondamage = w.ShotDamage;
                        weaponenergy = w.EnergyCost;
                    }
                    // Weapon figures use the default ToString, so a ShootCD of 0.5 shows "0.5"
                    // while power is rounded.
                    s = power.ToString("0") + "/" + maxpower.ToString("0") + "\n" + weaponcd.ToString() + "\n" + weapondamage.ToString() + "\n" + weaponenergy.ToString() ;
                    Values.text = s;
                    Labels.text = "Power:\nSpeed:\nDamage:\nEnergy:";
                    break;
                case "Fighter Dock":
                case "Repair Dock":
                    PowerControl p3 = Source.GetComponent<PowerControl>();
                    HangerControl hc = Source.GetComponent<HangerControl>();
                    if (p3 != null)
                    {
                        level = p3.Level;
                        power = p3.Power;
                        maxpower = p3.MaxPower;
                    }
                    if (hc != null)
                    {
                        bays = hc.HangerBays;
                        // HowManyShipsDocked returns the length of the bay array built in the
                        // hanger's Start, so this row reads e.g. "3/3", or "0/3" before that
                        // Start.
                        ships = hc.HowManyShipsDocked();
                        launchcd = hc.LaunchCD;
                    }
                    s = power.ToString("0") + "/" + maxpower.ToString("0") + "\n" + ships.ToString() + "/" + bays.ToString() + "\n"+ launchcd.ToString();
                    Values.text = s;
                    Labels.text = "Power:\nBays:\nLaunchCD:";
                    break;
                default:
                    // Any other tag shows level and rounded power when a PowerControl exists;
                    // without one the previous texts stay.
                    PowerControl p4 = Source.GetComponent<PowerControl>();
                    if (p4 != null)
                    {
                        level = p4.Level;
                        power = p4.Power;
                        maxpower = p4.MaxPower;
                        s = level.ToString() + "\n" + power.ToString("0") + "/" + maxpower.ToString("0");
                        Values.text = s;
                        Labels.text = "Level:\nPower:";
                    }
                    break;
            }
        }
    }
}
