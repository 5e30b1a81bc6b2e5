/*
 * Turns script lines into input for Engine and prints what the scene shows. Run splits a line into
 * words, skips blank and '#' lines, and refuses move and up while no finger is down. It hands the
 * rest to Carry, which switches on the first word; a bad number, an unknown key name or a missing
 * word becomes an exception that Run catches. Each input command changes Engine.Fingers or presses
 * something, then calls Engine.Step once, and tap, drag and swipe2 are built from the simpler
 * commands.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The input commands of a run: fingers at world points of the main camera, the back key, the
/// debug panels' buttons, waiting, and a dump of what would be on screen. A line that cannot be
/// carried out prints a line saying so, and the run goes on.
/// </summary>
public static class Commands
{
    public static void Run(string line)
    {
        // A null separator splits on any whitespace, and dropping empty entries makes a line of
        // spaces give no words at all.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        // Checked here rather than left to Carry: move would fail on Fingers[0] and be reported
        // only as a line that cannot be carried out, and up would step a frame with nothing to
        // lift.
        if ((words[0] == "move" || words[0] == "up") && Engine.Fingers.Count == 0)
        {
            Console.WriteLine("No finger is down: " + line);
            return;
        }

        // Three kinds of exception are caught: FormatException from float.Parse, ArgumentException
        // from Enum.Parse or a list index, and IndexOutOfRangeException from a missing word; any
        // other exception leaves Run.
        try
        {
            Carry(words, line);
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("Cannot carry out: " + line);
        }
    }

    private static void Carry(string[] words, string line)
    {
        switch (words[0])
        {
            case "wait":
                Engine.Run(Number(words, 1));
                break;
            case "down":
                // Finger ids are list indices, so a second down while one finger is held adds
                // finger 1; the x and y are world units turned into screen pixels.
                Engine.Fingers.Add(ToScreen(Number(words, 1), Number(words, 2)));
                Engine.Step();
                break;
            case "move":
                Engine.Fingers[0] = ToScreen(Number(words, 1), Number(words, 2));
                Engine.Step();
                break;
            case "up":
                Engine.Fingers.Clear();
                Engine.Step();
                break;
            case "tap":
                // Both words are read before anything happens, so a missing word is caught with no
                // finger down; the down and the up then take one frame step each.
                Carry(new[] { "down", words[1], words[2] }, line);
                Run("up");
                break;
            case "drag":
                Drag(words, 1);
                break;
            case "swipe2":
                Drag(words, 2);
                break;
            case "key":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                Engine.Step();
                break;
            case "gui":
                // Takes everything after the command word, so a label may hold spaces: '  gui
                // Start game ' gives 'Start game'. Trimming first keeps Substring(3) from cutting
                // into the label.
                Engine.PressGui(line.Trim().Substring(3).Trim());
                Engine.Step();
                break;
            case "dump":
                Dump();
                break;
            default:
                Console.WriteLine("Unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// Moves the fingers from one point to the other over the given seconds, a step a frame; a
    /// second finger goes half a unit below the first.
    /// </summary>
    private static void Drag(string[] words, int fingers)
    {
        var from = new Vector2(Number(words, 1), Number(words, 2));
        var to = new Vector2(Number(words, 3), Number(words, 4));
        // Seconds over the frame step, rounded up and never below 1: 0.1 with a step of 0.03 gives
        // 3.33, so 4 frames; zero or negative seconds give 1.
        int frames = Math.Max(1, (int)Math.Ceiling(Number(words, 5) / Engine.FrameStep));
        // Runs frames + 1 steps, so the first is at the start point and the last exactly at the
        // end: 4 frames give parts 0, 0.25, 0.5, 0.75 and 1.
        for (int frame = 0; frame <= frames; frame++)
        {
            float part = (float)frame / frames;
            float x = from.x + (to.x - from.x) * part;
            float y = from.y + (to.y - from.y) * part;
            // Clearing and refilling keeps exactly the given number of fingers, ids 0 and up, so a
            // finger already at index 0 is moved rather than lifted.
            Engine.Fingers.Clear();
            for (int finger = 0; finger < fingers; finger++)
                Engine.Fingers.Add(ToScreen(x, y - finger * 0.5f));
            Engine.Step();
        }
        Run("up");
    }

    private static float Number(string[] words, int index)
    {
        return float.Parse(words[index], CultureInfo.InvariantCulture);
    }

    private static Vector2 ToScreen(float x, float y)
    {
        // Points lie on the z = 0 plane; the depth the camera returns is dropped when the Vector3
        // becomes a Vector2.
        return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
    }

    private static void Dump()
    {
        foreach (var renderer in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
        {
            if (!renderer.enabled || renderer.sprite == null)
                continue;
            Vector3 position = renderer.transform.position;
            // The 0.## format prints at most two decimals and drops trailing zeros: 3.5 gives 3.5,
            // 2 gives 2, 1.234 gives 1.23.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "sprite {0} '{1}' at ({2:0.##}, {3:0.##}) alpha {4:0.##} layer {5} order {6}",
                PathOf(renderer.transform), renderer.sprite.name, position.x, position.y,
                renderer.color.a, renderer.sortingLayerName, renderer.sortingOrder));
        }
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
        {
            Vector3 position = text.transform.position;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "text {0} '{1}' at ({2:0.##}, {3:0.##})",
                PathOf(text.transform), text.text, position.x, position.y));
        }
        foreach (var line in UnityEngine.Object.FindObjectsOfType<LineRenderer>())
        {
            if (!line.enabled || line.positionCount == 0)
                continue;
            Vector3 from = line.GetPosition(0);
            Vector3 to = line.GetPosition(line.positionCount - 1);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "line {0} from ({1:0.##}, {2:0.##}) to ({3:0.##}, {4:0.##})",
                PathOf(line.transform), from.x, from.y, to.x, to.y));
        }
        foreach (string drawn in Engine.GuiDrawn)
            Console.WriteLine("gui " + drawn.Replace("\r", "").Replace('\n', ' '));
        Console.WriteLine("scenes " + string.Join(", ", Engine.LoadedScenes));
        var sounds = UnityEngine.Object.FindObjectsOfType<AudioSource>()
            .Where(source => source.isPlaying && source.clip != null)
            .Select(source => source.clip.name);
        Console.WriteLine("sounds " + string.Join(", ", sounds));
    }

    private static string PathOf(Transform transform)
    {
        // Builds the path from the root down by recursion: Leaf under Child under Root gives
        // Root/Child/Leaf.
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }
}
