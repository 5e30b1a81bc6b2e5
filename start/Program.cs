using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the game from its first scene, doing the engine's part: the scene table, the frame loop
/// and the input, one command a line from standard input or from the file named on the command
/// line. The run ends after the last command.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        SceneTable.Fill();
        Engine.LoadScene(SceneTable.FirstScene);
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            Commands.Run(line);
        }
        return 0;
    }
}
