using UnityEngine;
using UnityEngine.UI;

public class BGScaler : MonoBehaviour
{
    void Start()
    {
        Image img = GetComponent<Image>();

        if (img == null)
            return;

        // base resolution your art is designed for
        float baseWidth = 1920f;
        float baseHeight = 1080f;

        // current screen size
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        // just scale based on X and Y ratio
        float scaleX = screenWidth / baseWidth;
        float scaleY = screenHeight / baseHeight;

        // apply scaling
        transform.localScale = new Vector3(scaleX, scaleY, 1f);

    }
}
