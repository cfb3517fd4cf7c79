/*
 * Deactivates its own game object when HideHelpPanel is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class GEbackground : MonoBehaviour
{
    public void HideHelpPanel()
    {
        gameObject.SetActive(false);
    }
}
