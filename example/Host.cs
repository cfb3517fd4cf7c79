// The example host: does the player's part for the game on the stand-in engine. It loads build
// index 0 as Unity's player does and reads typed commands, one a line, from the file named on the
// command line, else from standard input; # starts a comment.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Entry point and command interpreter for the example. Main passes each input line to Execute,
/// which turns it into mouse, key, inspector-style or inspection actions on the Engine and runs as
/// many frames as each action needs.
/// </summary>
public static class Host
{
    public static int Main(string[] args)
    {
        // Register fills Engine.Scenes before anything is loaded, so build index 0 already has a
        // builder when it is loaded.
        Scenes.Register();
        Engine.LoadScene(0);
        // A path as the first argument reads commands from that script file; with no arguments,
        // commands are typed on standard input.
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        // All the work happens in the condition. The loop ends at end of input, on a quit command,
        // or once the game has asked to quit, and the exit code is 0 in every case.
        while ((line = input.ReadLine()) != null && Execute(line))
        {
        }
        return 0;
    }

    // Runs one command; false once the run is over.
    public static bool Execute(string line)
    {
        int comment = line.IndexOf('#');
        // Everything after the first # is cut off before splitting, even inside quotes. Words are
        // then runs of non-space characters or double-quoted spans with their quotes stripped, so
        // press "Fighter Dock" Launch gives press, Fighter Dock and Launch.
        string[] w = Regex.Matches(comment < 0 ? line : line.Substring(0, comment), "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
        // A blank or comment-only line runs no frame and only reports whether the game has asked
        // to quit.
        if (w.Length == 0) return !Engine.QuitRequested;
        try
        {
            switch (w[0])
            {
                case "wait": Engine.Run(Number(w[1])); break;
                // With no coordinates the mouse stays where it is, but a frame still runs.
                case "mouse": MoveTo(w); Engine.Frame(); break;
                case "click": MoveTo(w); Tap(0); break;
                case "rclick": MoveTo(w); Tap(1); break;
                case "pan": Pan(Number(w[1]), Number(w[2])); break;
                case "scroll": Engine.Scroll(Number(w[1])); Engine.Frame(); break;
                case "key": Key(w[1], true); Key(w[1], false); break;
                case "hold": Key(w[1], true); break;
                case "release": Key(w[1], false); break;
                case "press": Press(w[1], w[2]); break;
                case "set": Set(w[1], w[2], w[3]); break;
                case "screen": Engine.SetScreen(int.Parse(w[1]), int.Parse(w[2])); break;
                case "show": Console.Write(Show(w.Length > 1 ? w[1] : null)); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
        }
        catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException || ex is ArgumentException)
        {
            Console.WriteLine("bad command: " + line.Trim());
        }
        // Application.Quit sets QuitRequested, so a script that quits ends the run after the
        // command that led to it.
        return !Engine.QuitRequested;
    }

    private static float Number(string s)
    {
        // Invariant culture makes 2.5 parse as two and a half even where the locale uses a decimal
        // comma.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // Moves the mouse to a world point, when one is given.
    private static void MoveTo(string[] w)
    {
        // Coordinates are world units, turned into screen pixels through Camera.main, so click 2 3
        // moves to wherever world (2, 3) lies on screen. With fewer than three words the position
        // is left unchanged.
        if (w.Length >= 3)
            Engine.MoveMouse(Camera.main.WorldToScreenPoint(new Vector3(Number(w[1]), Number(w[2]), 0)));
    }

    private static void Tap(int button)
    {
        // Press and release each get their own frame, so scripts see GetMouseButtonDown in one
        // frame and GetMouseButtonUp in the next.
        Engine.Press(button);
        Engine.Frame();
        Engine.Release(button);
        Engine.Frame();
    }

    private static void Pan(float dx, float dy)
    {
        // Holds button 2 over three frames (press, move by dx, dy screen pixels from the current
        // position, release), so drag code sees the button held during the move.
        Engine.Press(2);
        Engine.Frame();
        Engine.MoveMouse(Input.mousePosition + new Vector3(dx, dy, 0));
        Engine.Frame();
        Engine.Release(2);
        Engine.Frame();
    }

    private static void Key(string name, bool down)
    {
        // Names are case-insensitive KeyCode names, so key escape equals key Escape. An unknown
        // name throws ArgumentException, which Execute reports as a bad command.
        KeyCode key = Enum.Parse<KeyCode>(name, true);
        if (down) Engine.Press(key);
        else Engine.Release(key);
        Engine.Frame();
    }

    private static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        // Prints a notice and returns null when nothing matches, and callers then just stop.
        if (go == null) Console.WriteLine("no active object " + name);
        return go;
    }

    // What a UI button does: calls the method on the object's scripts.
    private static void Press(string name, string method)
    {
        GameObject go = Find(name);
        if (go == null) return;
        // Every script on the object with a public, parameterless instance method of that name
        // receives it. If none has one, nothing happens and nothing is printed.
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            if (mb.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes) != null)
                Engine.Send(mb, method);
    }

    // What the inspector does: sets a public field of a script on the object.
    private static void Set(string name, string field, string value)
    {
        GameObject go = Find(name);
        if (go == null) return;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            FieldInfo f = mb.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
            if (f == null) continue;
            Type t = f.FieldType;
            // Enum fields take case-insensitive member names. Other types go through
            // Convert.ChangeType, so set PowerGen GenRate 7 stores the int 7. A line is printed
            // for each script set.
            f.SetValue(mb, t.IsEnum ? Enum.Parse(t, value, true) : Convert.ChangeType(value, t, CultureInfo.InvariantCulture));
            Console.WriteLine(name + "." + field + " = " + value);
        }
    }

    // The screen as text: the active objects, or one and its children, with what they show.
    public static string Show(string name)
    {
        var sb = new StringBuilder();
        var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        Camera cam = Camera.main;
        // The header gives build index, scene name, seconds since the level loaded and time scale,
        // plus the main camera's position and size when there is one.
        sb.AppendLine($"== scene {scene.buildIndex} {scene.name}, {Time.timeSinceLevelLoad:0.00}s, time scale {Time.timeScale}"
            + (cam == null ? "" : $", camera ({cam.transform.position.x:0.00}, {cam.transform.position.y:0.00}) size {cam.orthographicSize:0.##}"));
        if (Engine.Labels.Count > 0) sb.AppendLine("gui: " + string.Join(", ", Engine.Labels));
        if (Engine.Sounds.Count > 0) sb.AppendLine("sounds: " + string.Join(", ", Engine.Sounds));
        // Sounds are cleared on every show, so each listing gives only the sounds since the
        // previous one; Labels are not cleared here.
        Engine.Sounds.Clear();
        if (name != null)
        {
            GameObject go = Find(name);
            if (go != null) Describe(go.transform, 0, sb);
        }
        else
        {
            // With no name, only active root objects start a listing, each followed by its active
            // children. ToList copies the list before it is walked.
            foreach (GameObject go in Engine.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
                Describe(go.transform, 0, sb);
        }
        return sb.ToString();
    }

    private static void Describe(Transform t, int depth, StringBuilder sb)
    {
        Vector3 p = t.position;
        sb.Append(new string(' ', depth * 2)).Append(t.name).Append($" ({p.x:0.00}, {p.y:0.00})");
        if (t.tag != "Untagged") sb.Append(" tag ").Append(t.tag);
        Vector3 up = t.up;
        // This is the angle of the up vector counterclockwise from world up, folded into 0 to 360.
        // Up (0, 1) gives 0 and up (-1, 0) gives atan2(1, 0) = 90. Values within 0.05 of 0 or 360
        // are left out.
        float angle = (Mathf.Atan2(-up.x, up.y) * Mathf.Rad2Deg + 360) % 360;
        if (angle > 0.05f && angle < 359.95f) sb.Append($" rotation {angle:0.0}");
        if (!t.localScale.Equals(Vector3.one)) sb.Append($" scale ({t.localScale.x:0.00}, {t.localScale.y:0.00})");
        // Each component goes to the first case it matches only. A case whose when-test fails lets
        // later cases try, such as the MonoBehaviour case that prints the type name.
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            switch (c)
            {
                case Text text: sb.Append($" text \"{Flat(text.text)}\""); break;
                case TextMesh mesh: sb.Append($" mesh \"{Flat(mesh.text)}\""); break;
                case Image image: sb.Append($" fill {image.fillAmount:0.00}"); break;
                case Canvas canvas when !canvas.enabled: sb.Append(" canvas off"); break;
                case SpriteRenderer sr:
                    sb.Append(" sprite ").Append(sr.sprite == null ? "none" : sr.sprite.name);
                    if (!sr.color.Equals(Color.white)) sb.Append(" ").Append(sr.color);
                    if (!sr.enabled) sb.Append(" hidden");
                    break;
                case LineRenderer lr when lr.enabled && lr.positionCount > 0:
                    sb.Append($" line {lr.positionCount} points {lr.GetPosition(0)}..{lr.GetPosition(lr.positionCount - 1)}");
                    if (!lr.startColor.Equals(Color.white)) sb.Append(" ").Append(lr.startColor);
                    break;
                case Animator anim when anim.enabled: sb.Append(" anim ").Append(anim.CurrentState).Append(anim.IsPlaying ? " playing" : ""); break;
                case MonoBehaviour mb: sb.Append(" [").Append(mb.GetType().Name).Append(']'); break;
            }
        }
        sb.AppendLine();
        // Children are copied to a list first. Only those active themselves are shown, indented
        // two more spaces per level.
        foreach (Transform child in Enumerable.Range(0, t.childCount).Select(t.GetChild).ToList())
            if (child.gameObject.activeSelf) Describe(child, depth + 1, sb);
    }

    private static string Flat(string s)
    {
        // A null text shows as empty, and line breaks become | so each object stays on one output
        // line.
        return (s ?? "").Replace("\n", " | ");
    }
}
