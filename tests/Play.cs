using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from an empty world with empty prefs, and plays the game through the start's
/// own scene table and input commands.
/// </summary>
public static class Play
{
    /// <summary>
    /// Skips the comic with a tap, traces the rune and waits for the menu.
    /// </summary>
    public const string ToMenu = "wait 3\ntap 0 0\nwait 4\ndrag 0 -0.63 0 -2.03 0.5\nwait 7";

    private static StringWriter _log;

    public static void Begin()
    {
        Engine.Reset();
        Engine.PrefsFolder = Directory.CreateTempSubdirectory("prefs").FullName;
    }

    /// <summary>
    /// Begins a world of no scene with only an orthographic main camera and EasyTouch, for a class
    /// under test that the tests build themselves.
    /// </summary>
    public static void BeginWithCamera()
    {
        Begin();
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0, 0, -10);
        cameraObject.AddComponent<Camera>().orthographic = true;
        new GameObject("EasyTouch").AddComponent<EasyTouch>();
    }

    /// <summary>
    /// Loads the first scene as the start does; what the game prints is kept for Log.
    /// </summary>
    public static void FromStart()
    {
        FromStart(SceneTable.FirstScene);
    }

    /// <summary>
    /// Loads the named scene as the start's --scene does, and with debug as its --debug does.
    /// </summary>
    public static void FromStart(string scene, bool debug = false)
    {
        Begin();
        _log = new StringWriter();
        Console.SetOut(_log);
        Program.Begin(scene, debug);
    }

    /// <summary>
    /// Starts with the levels in the given states (by level, from 1), the rest disabled, saved as
    /// the game saves them.
    /// </summary>
    public static void FromStartWith(params string[] states)
    {
        FromStart();
        var levels = new JSONObject(Resources.Load<TextAsset>("levels").text);
        for (int i = 0; i < states.Length; i++)
        {
            levels["levels"][(i + 1).ToString()]["state"] = new JSONObject("\"" + states[i] + "\"");
        }
        PlayerPrefs.SetString("LevelsData", levels.Print(false));
    }

    /// <summary>
    /// Runs input commands, one a line, as the start reads them.
    /// </summary>
    public static void Input(string commands)
    {
        foreach (string line in commands.Split('\n'))
            Commands.Run(line);
    }

    /// <summary>
    /// Runs the commands, then a dump; what they printed.
    /// </summary>
    public static string Dump(string commands)
    {
        int start = Log.Length;
        Input(commands + "\ndump");
        return Log.Substring(start);
    }

    /// <summary>
    /// Traces the puzzle as a player reads it: a finger down on the vertex numbered 1, then, with a
    /// dump while it is down, on to the vertex that shows the next number, then up.
    /// </summary>
    public static void Solve()
    {
        for (int step = 1; Numbers(Dump("")).TryGetValue(step.ToString(), out string at); step++)
            Input((step == 1 ? "down " : "move ") + at);
        Input("up");
    }

    /// <summary>
    /// With every level finished, opens the boss from the menu's last page and solves it.
    /// </summary>
    public static void Boss()
    {
        FromStartWith(Enumerable.Repeat("finished", 30).ToArray());
        Input(ToMenu + "\ndrag 2 0 -2 0 0.3\nwait 1\ndrag 2 0 -2 0 0.3\nwait 1\ntap 0 -2.3\nwait 5");
        Solve();
    }

    /// <summary>
    /// The numbers that a dump shows, each with its place as "X Y".
    /// </summary>
    public static Dictionary<string, string> Numbers(string dump)
    {
        return Regex.Matches(dump, "text [^'\\n]+ '(\\d+)' at \\((\\S+), (\\S+)\\)")
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value + " " + m.Groups[3].Value);
    }

    public static string Log
    {
        get { return _log.ToString(); }
    }
}
