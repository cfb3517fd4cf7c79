// Starts the game afresh for a test: a new engine, its own saved-progress file and the example's
// scenes, then drives it with the example host's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt");

    public static void Fresh(string saved = null)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", PrefsPath);
        File.Delete(PrefsPath);
        if (saved != null) File.WriteAllText(PrefsPath, saved);
        NewRun();
    }

    // A new run of the game, which keeps only the saved-progress file.
    public static void NewRun()
    {
        Engine.Reset();
        Persist.LevelState = null;
        Scenes.Register();
    }

    // Loads a scene and runs its first frame.
    public static void Start(int buildIndex, string saved = null)
    {
        Fresh(saved);
        Engine.LoadScene(buildIndex);
        Engine.Frame();
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command);
    }

    // Builds a Node at 3,0, linked to the level's PowerGen, and the given structure beside it at
    // 6,0.5, out of the PowerGen's reach, so that its power comes through the Node.
    public static void BuildBesideNode(string startBuild)
    {
        Do("press Mouse StartBuildNode", "click 3 0", "press Mouse " + startBuild, "click 6 0.5");
    }

    public static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    // The alerts that show under the UI now.
    public static List<string> Messages()
    {
        var texts = new List<string>();
        Transform ui = GameObject.Find("UI").transform;
        for (int i = 0; i < ui.childCount; i++)
        {
            TextMesh mesh = ui.GetChild(i).GetComponent<TextMesh>();
            if (mesh != null) texts.Add(mesh.text);
        }
        return texts;
    }

    // The objects of a pool that are out.
    public static GameObject[] Pooled(string pool)
    {
        Transform t = GameObject.Find("Pool" + pool).transform;
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject).Where(g => g.activeSelf).ToArray();
    }

    public static PowerControl Node(string name)
    {
        return Find<PowerControl>(name);
    }

    // A value as the saved-progress file holds it.
    public static string Saved(string key)
    {
        foreach (string line in File.ReadAllLines(PrefsPath))
            if (line.StartsWith(key + "\t")) return line.Substring(key.Length + 1);
        return null;
    }
}
