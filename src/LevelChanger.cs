/*
 * Changes scenes with a fade. Input in Update, and other scripts through FadeToLevel, store a
 * target scene index and fire the animator's FadeOut trigger. The scene loads only when
 * OnFadeComplete is called after the fade. Which inputs act depends on
 * Persist.Instance.sceneIndex.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelChanger : MonoBehaviour
{
    public Animator animator;
    public int LevelToLoad;
    public GameObject LevelSummaryCanvas;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // From scene 0 or 8, releasing space or the left mouse button fades to scene 1.
        if ((Persist.Instance.sceneIndex == 0) || (Persist.Instance.sceneIndex == 8))  // if powered down or in title
        {
            if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0))
            {
                Debug.Log("space or lmb pressed");
                FadeToLevel(1);
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape quits from scene 0 and fades back to scene 0 from scenes 1 and 8.
            if (Persist.Instance.sceneIndex <= 1 || Persist.Instance.sceneIndex == 8)  // if powered down or in title
            {
                Debug.Log("esc pressed");
                if (Persist.Instance.sceneIndex == 0)
                {
                    Debug.Log("game quit");
                    Application.Quit();
                }
                else
                {
                    FadeToLevel(0);
                }
            }
        }

        // With CheatingScumBag set, C in scenes 2 to 7 marks the level complete and shows the
        // summary without changing scene.
        if (Persist.Instance.CheatingScumBag && Input.GetKeyUp(KeyCode.C))
        {
            if (Persist.Instance.sceneIndex > 1 && Persist.Instance.sceneIndex < 8) // only works when in level
            {
                Debug.Log("C pressed, completing level...");
                Persist.Instance.levelJustCompleted = true;
                Persist.Instance.CompleteLevel();
                LevelSummaryCanvas.SetActive(true);
            }
        }

        if (Persist.Instance.CheatingScumBag && Input.GetKeyUp(KeyCode.X))
        {
            if (Persist.Instance.sceneIndex == 1) // only works when in title
            {
                Debug.Log("x pressed");
                FadeToLevel(8);
            }
        }
    }

    public void FadeToLevel(int levelIndex)
    {
        Debug.Log("fadeout anim started");
        // Asking for scene 1 from scene 7 after completing it goes to scene 8 instead, e.g.
        // FadeToLevel(1) sets LevelToLoad to 8.
        if (levelIndex == 1 && Persist.Instance.sceneIndex == 7 && Persist.Instance.levelJustCompleted)
        {
            LevelToLoad = 8;
        }
        else
        {
            LevelToLoad = levelIndex;
        }
        animator.SetTrigger("FadeOut");
    }

    public void OnFadeComplete()
    {
        Debug.Log("scenemanager.loadscene call " + SceneManager.GetActiveScene().name + ":" + Time.deltaTime);
        SceneManager.LoadScene(LevelToLoad);
    }
}
