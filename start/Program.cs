using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the game from its first scene, doing the engine's part: the scene table, the frame loop
/// and the input, one command a line from standard input or from the file named on the command
/// line. The run ends after the last command. Before the file, `--scene NAME` starts from another
/// scene of the table (as Unity plays any scene), and `--debug` ticks MenuData's debug panel.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = SceneTable.FirstScene;
        bool debug = false;
        int next = 0;
        for (; next < args.Length && args[next].StartsWith("--"); next++)
        {
            if (args[next] == "--scene")
                scene = args[++next];
            else if (args[next] == "--debug")
                debug = true;
        }
        TextReader input = next < args.Length ? File.OpenText(args[next]) : Console.In;
        Begin(scene, debug);
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            Commands.Run(line);
        }
        return 0;
    }

    /// <summary>
    /// Loads the scene; with debug, sets IsDebugModeOn on the MenuData it made, as the inspector
    /// would, before the first frame.
    /// </summary>
    public static void Begin(string scene, bool debug)
    {
        SceneTable.Fill();
        Engine.LoadScene(scene);
        MenuData menuData = UnityEngine.Object.FindObjectOfType<MenuData>();
        if (debug && menuData != null)
            menuData.IsDebugModeOn = true;
    }
}
