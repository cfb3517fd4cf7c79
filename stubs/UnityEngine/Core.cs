// Stand-in for the Unity engine: time, input, screen, saving, logging and the application.
// Written from Unity's documented behaviour for the members that src/ calls; no Unity source.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float levelLoadTime;

        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float unscaledDeltaTime { get; private set; }

        public static float timeSinceLevelLoad
        {
            get { return time - levelLoadTime; }
        }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            realtimeSinceStartup += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = time;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = time = realtimeSinceStartup = unscaledDeltaTime = levelLoadTime = 0;
        }
    }

    public enum KeyCode
    {
        None,
        Space,
        Escape,
        LeftShift,
        Alpha0,
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        Alpha5,
        Alpha6,
        Alpha7,
        C,
        F,
        M,
        S,
        X
    }

    // Fed by the host: a change made between frames shows as Down or Up for exactly one frame.
    public static class Input
    {
        private static readonly HashSet<string> held = new HashSet<string>();
        private static readonly HashSet<string> down = new HashSet<string>();
        private static readonly HashSet<string> up = new HashSet<string>();
        internal static float scroll;

        public static Vector3 mousePosition;

        internal static void Change(string name, bool pressed)
        {
            if (pressed && held.Add(name)) down.Add(name);
            if (!pressed && held.Remove(name)) up.Add(name);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            scroll = 0;
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }

        public static bool GetMouseButton(int button) => held.Contains("mouse" + button);
        public static bool GetMouseButtonDown(int button) => down.Contains("mouse" + button);
        public static bool GetMouseButtonUp(int button) => up.Contains("mouse" + button);
        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyUp(KeyCode key) => up.Contains(key.ToString());

        /// <summary>
        /// Every axis but Mouse ScrollWheel reads 0 here; in Unity, an axis such as Horizontal
        /// follows its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? scroll : 0;
        }
    }

    public static class Screen
    {
        // The host sets the size with Engine.SetScreen.
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class GUI
    {
        public static int depth;

        // Kept for the frame's screen, which the host reads.
        public static void Label(Rect position, string text)
        {
            Engine.Labels.Add(text);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed value here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.06";

        /// <summary>
        /// Only sets the flag that ends the host's run; the Unity player closes the application.
        /// </summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    // Kept in a small file, one "key<TAB>value" a line, so values last from one run to the next.
    // Its path is the PLAYERPREFS_PATH setting, by default playerprefs.txt in the working folder.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt";

        internal static void Reset()
        {
            values = null;
        }

        private static Dictionary<string, string> Values()
        {
            if (values != null) return values;
            values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            return values;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values().TryGetValue(key, out string v) ? v : defaultValue;
        }

        /// <summary>
        /// Rewrites the whole file on every call; Unity writes stored values out on quit or on
        /// PlayerPrefs.Save.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values()[key] = value;
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }
}
