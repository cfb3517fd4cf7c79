/*
 * Tracks an asteroid's remaining minerals: MineMinerals hands out at most what is left and greys
 * the child sprite once the asteroid is emptied.
 */
using UnityEngine;

public class Asteroid : MonoBehaviour
{
    public int MineralsAvailable = 500;
    public int InitialMinerals = 500;

    public int MineMinerals(int qty)
    {
        if (MineralsAvailable > 0)
        {
            // The request is clamped to what remains, e.g. 30 left and 50 asked returns 30.
            if (MineralsAvailable < qty)
            {
                qty = MineralsAvailable;
            }
            MineralsAvailable -= qty;
            if (MineralsAvailable <= 0)
            {
                MineralsAvailable = 0;
                GetComponentInChildren<SpriteRenderer>().color = Color.gray;
            }
            return qty;
        }
        return 0;
    }

}
