/*
 * Drives one ring of the level map. Its state comes from Persist.LevelState, indexed by the number
 * in the object's name, and SetState colours the ring and its preceding line from it. Trigger
 * enter and exit on a ring that is not disabled toggle a hover flag, a spin animation and the info
 * panel. A left-button release while hovered asks LevelChanger to fade to that level's scene. With
 * the CheatingScumBag flag, number keys rewrite level states and save them.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCircle : MonoBehaviour
{
    public Transform LineBefore;
    public Color DisabledColour;
    public Color EnabledColour;
    public Color CompletedColour;
    public Persist.LevelStates RingState;
    public Text titleText;
    public GameObject infoPanel;

    private Animator anim;
    private SpriteRenderer sprite;
    private SpriteRenderer lbSprite;
    private LevelChanger levelChanger;
    private bool MouseIn;
    GameObject helpPanel;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        sprite = GetComponent<SpriteRenderer>();
        // Requires a LevelChanger in the scene; FindObjectOfType returns null when there is none.
        levelChanger = (FindObjectOfType(typeof(LevelChanger)) as LevelChanger).GetComponent<LevelChanger>();
        if (LineBefore != null)
        {
            lbSprite = LineBefore.GetComponent<SpriteRenderer>();
        }
        // SetState uses sprite and lbSprite, so it has to run after both are fetched.
        SetState();
        // The help panel is found by path under LevelInfoCanvas; while it is active, hovering is
        // ignored.
        helpPanel = GameObject.Find("LevelInfoCanvas").transform.Find("GEblackbackground").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0)) 
        {
            if (MouseIn)
            {
                // Only the fifth character of the name is read as the level digit, e.g. digit 3
                // loads scene 4.
                Debug.Log("Clicked " + this.name + " loading " + (int.Parse(this.name.Substring(4, 1)) + 1));
                levelChanger.FadeToLevel(int.Parse(this.name.Substring(4, 1)) + 1); //skip title and powerup
            }
        }

        // LevelState is zero-based, so index 1 is level 2: keys 2 to 6 enable levels 2 to 6 and
        // key 7 marks level 2 completed, each recoloured and saved at once.
        if (Persist.Instance.CheatingScumBag && Input.GetKeyUp(KeyCode.Alpha2))
        {
            Persist.LevelState[1] = Persist.LevelStates.Enabled;
            SetState();
            Persist.Instance.SaveLevelStates();
        }
        if (Persist.Instance.CheatingScumBag && Input.GetKeyUp(KeyCode.Alpha3))
        {
            Persist.LevelState[2] = Persist.LevelStates.Enabled;
            SetState();
            Persist.Instance.SaveLevelStates();
        }
        if (Persist.Instance.CheatingScumBag && Input.GetKeyUp(KeyCode.Alpha4))
        {
            Persist.LevelState[3] = Persist.LevelStates.Enabled;
            SetState();
            Persist.Instance.SaveLevelStates();
        }
        if (Persist.Instance.CheatingScumBag && Input.GetKeyUp(KeyCode.Alpha5))
        {
            Persist.LevelState[4] = Persist.LevelStates.Enabled;
            SetState();
            Persist.Instance.SaveLevelStates();
        }
        if (Persist.Instance.CheatingScumBag && Input.GetKeyUp(KeyCode.Alpha6))
        {
            Persist.LevelState[5] = Persist.LevelStates.Enabled;
            SetState();
            Persist.Instance.SaveLevelStates();
        }
        if (Persist.Instance.CheatingScumBag && Input.GetKeyUp(KeyCode.Alpha7))
        {
            Persist.LevelState[1] = Persist.LevelStates.Completed;
            SetState();
            Persist.Instance.SaveLevelStates();
        }
        // With the cheat flag, a 0 press resets progress to only level 1 and saves.
        if (Persist.Instance.CheatingScumBag && Input.GetKeyUp(KeyCode.Alpha0))
        {
            // Indices 1 to 5 are disabled and index 0 enabled; only this ring is recoloured before
            // the fade reloads scene 1.
            for (int i = 1; i < 6; i++)
            {
                Persist.LevelState[i] = Persist.LevelStates.Disabled;
            }
            Persist.LevelState[0] = Persist.LevelStates.Enabled;
            SetState();
            Persist.Instance.SaveLevelStates();
            levelChanger.FadeToLevel(1);
        }
    }

    public void SetState()
    {
        // Here the whole rest of the name after the fourth character is converted and reduced by
        // one, e.g. a trailing "3" reads LevelState[2].
        RingState = Persist.LevelState[System.Convert.ToInt32(this.name.Substring(4)) - 1];
        switch (RingState)
        {
            case Persist.LevelStates.Disabled:
                sprite.color = DisabledColour;
                if (lbSprite != null)
                {
                    lbSprite.color = DisabledColour;
                }
                break;
            case Persist.LevelStates.Enabled:
                sprite.color = EnabledColour;
                if (lbSprite != null)
                {
                    lbSprite.color = EnabledColour;
                }
                break;
            case Persist.LevelStates.Completed:
                sprite.color = CompletedColour;
                // A completed ring takes CompletedColour, but its preceding line keeps the enabled
                // colour.
                if (lbSprite != null)
                {
                    lbSprite.color = EnabledColour;
                }
                break;
            default:
                break;
        }

    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (RingState != Persist.LevelStates.Disabled) // can't touch this
        {
            // While the help panel shows, MouseIn stays false, so a click then loads nothing.
            if (!helpPanel.activeSelf)
            {
                anim.SetTrigger("Spin");
                Persist.Instance.PlayBlip();
                MouseIn = true;
                titleText.text = "Level " + this.name.Substring(4, 1);
                infoPanel.SetActive(true);
                // Both the panel and its parent are switched on; exit turns them off in reverse
                // order.
                infoPanel.transform.parent.gameObject.SetActive(true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (RingState != Persist.LevelStates.Disabled) // can't touch this
        {
            // Clearing MouseIn stops a later click from loading this level once the pointer has
            // left.
            anim.ResetTrigger("Spin");
            MouseIn = false;
            infoPanel.transform.parent.gameObject.SetActive(false);
            infoPanel.SetActive(false);
        }
    }
}
