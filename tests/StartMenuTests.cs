/*
 * Drives the game from its first scene by script and checks the printed scene dump, the log and
 * the game's singletons. Each test starts with Play.FromStart, then feeds lines such as wait, tap,
 * drag, key and gui to Play.Dump, which returns the printed text, or to Play.Input, which only
 * runs them. Every check therefore rests on the waits that come before it, and the waits add up
 * across calls within a test. Play.ToMenu is the shared script that reaches the menu. Tests that
 * change the device, the quality level or the quit flags put them back in finally blocks, because
 * these outlive a single test.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// From the publisher splash to the menu and its controls, through the start's own scene table.
/// </summary>
public class StartMenuTests
{
    [Fact]
    public void SplashReadsTheLevelsAndTheComicPlaysThroughToTheRune()
    {
        // The empty script prints the state at once, while the splash is still up.
        Play.FromStart();
        Assert.Contains("sprite DrateLioSplash 'dratelio_splash'", Play.Dump(""));
        // The level table is already read during the splash: 30 levels, with level 1 the current
        // one.
        Assert.Equal(30, MenuData.Instance.CountOfLevels);
        Assert.Equal(1, MenuData.Instance.CurrentLevelID());

        // By 2.1 s the splash has handed over to the comic. The NewLine right after the name
        // proves that ComicsScene is the only loaded scene.
        string comics = Play.Dump("wait 2.1");
        Assert.Contains("scenes ComicsScene" + Environment.NewLine, comics);
        Assert.Contains("ComicsController/Blured_4 'comics_4_blured'", comics);

        // Taps after the comic's natural end do not load the menu again.
        string rune = Play.Dump("wait 40.4\ntap 0 0\nwait 1\ntap 0 0\nwait 2.6");
        // The exit value is 1 when the comic ran to its end. An early skip gives a small value,
        // such as 0.02 in TouchSkipsTheComic.
        Assert.Contains("Analytics: ComicsExitAt 1", rune);
        // The dump is split into lines so that Single can prove MainScene was entered exactly
        // once, even after two taps.
        Assert.Single(rune.Split('\n'), line => line.Contains("EnteredScene MainScene"));
        // MainScene is loaded next to the comic rather than in its place, so both are listed.
        Assert.Contains("scenes ComicsScene, MainScene" + Environment.NewLine, rune);
        Assert.Contains("Rune(Clone)/VERTEX2/For scaling/Dot2 'game_dot'", rune);
    }

    [Fact]
    public void TouchSkipsTheComic()
    {
        Play.FromStart();
        // A tap at 3 s, about a second into the comic, ends it early. 3.5 s later the rune shows
        // with its first dot.
        string rune = Play.Dump("wait 3\ntap 0 0\nwait 3.5");
        Assert.Contains("Analytics: ComicsExitAt 0.02", rune);
        Assert.Contains("Rune(Clone)/VERTEX1/For scaling/Dot1 'game_dot'", rune);
    }

    [Fact]
    public void RuneLeadsThroughMagicAndBlackHoleToTheMenu()
    {
        Play.FromStart();
        // Lines that the start cannot carry out are reported, and the run goes on.
        string held = Play.Dump("move 1 1\nwait x\nwait 3\ntap 0 0\nwait 4\ndown 0 -0.63\nmove 0 -1.3");
        // A move with no finger pressed is reported rather than run, and the next lines still run.
        Assert.Contains("No finger is down: move 1 1", held);
        Assert.Contains("Cannot carry out: wait x", held);
        // Once a finger is down at (0, -0.63), the line is drawn from that point to wherever the
        // finger has moved.
        Assert.Contains("line Rune(Clone)/CustomLine from (0, -0.63) to (0, -1.3)", held);
        // A stroke let go half way is dropped.
        string dropped = Play.Dump("up\nwait 0.5");
        Assert.DoesNotContain("line Rune(Clone)", dropped);
        Assert.DoesNotContain("MagicStar", dropped);
        // A full drag of 1.4 units over half a second completes the stroke, and the magic star
        // appears.
        Assert.Contains("MagicStar 'splash_magicDot'", Play.Dump("drag 0 -0.63 0 -2.03 0.5\nwait 0.5"));
        string blackHole = Play.Dump("wait 2");
        Assert.Contains("BlackHole(Clone)/Hole/Circle 'splash_blackCircle'", blackHole);
        Assert.Contains("blackhole_falling", blackHole);

        // 4.5 s after the black hole the menu is up: the logo, the first level icon and the dark
        // music.
        string menu = Play.Dump("wait 4.5");
        Assert.Contains("game-logo 'game-logo' at (0, 3.5) alpha 1", menu);
        Assert.Contains("Menu/Level1 'anchor' at (-3.2, 0.75) alpha 1", menu);
        Assert.Contains("sounds main_dark", menu);
    }

    [Fact]
    public void MenuPagesWithADragAndStopsAtItsEnds()
    {
        Play.FromStart();
        // Input runs the script without printing, so the dumps below show only what follows the
        // menu.
        Play.Input(Play.ToMenu);
        // The strip pages with the menu from (0, 0), its far layer by half as much.
        string second = Play.Dump("drag 2 0 -2 0 0.3\nwait 1");
        // One page puts the castle at -7.77 and the mountains at -3.89, which is -7.77 / 2
        // rounded.
        Assert.Contains("Dynamic/castle(root)/castle(Clone) 'world_castle' at (-7.77, 0)", second);
        Assert.Contains("Dynamic/mountains(root)/mountains(Clone) 'world_mountains' at (-3.89, 0)", second);
        // Level21 sits where Level1 did, so a page holds ten levels and 30 levels make three
        // pages. Of these two drags, the second has no page to go to, so the strip stays on the
        // third.
        string last = Play.Dump("drag 2 0 -2 0 0.3\nwait 1\ndrag 2 0 -2 0 0.3\nwait 1");
        Assert.Contains("Menu/Level21 'sun' at (-3.2, 0.75) alpha 1", last);
        Assert.DoesNotContain("Menu/Level11 ", last);

        // One drag back from the last page lands on the second page, which shows the end drag did
        // not push past the last page.
        Assert.Contains("Menu/Level11 'fox' at (-3.2, 0.75) alpha 1", Play.Dump("drag -2 0 2 0 0.3\nwait 1"));
    }

    [Fact]
    public void OpenLevelStartsTheTransitionAndDisabledOneDoesNothing()
    {
        Play.FromStart();
        Play.Input(Play.ToMenu);
        // A disabled level, and a tap just above the open level's icon that misses it.
        string disabled = Play.Dump("tap -1.6 0.75\nwait 1\ntap -3.2 1.2\nwait 1");
        Assert.DoesNotContain("LabelLoading1", disabled);
        // The disabled Level2 stays in place, 1.6 units to the right of Level1.
        Assert.Contains("Menu/Level2 'fox' at (-1.6, 0.75) alpha 1", disabled);

        // A tap on the icon itself, at (-3.2, 0.75), shows the loading label within 0.4 s.
        Assert.Contains("LabelLoading1 'loadingLabel_1' at (0, 0) alpha 1", Play.Dump("tap -3.2 0.75\nwait 0.4"));
    }

    [Fact]
    public void DropDownMutesAndTheNextRunKeepsIt()
    {
        Play.FromStart();
        Play.Input(Play.ToMenu);
        // A tap at (3.2, 4.5) opens the drop-down; the sound button starts out on.
        Assert.Contains("dropdown_sound 'dropdown_soundOn'", Play.Dump("tap 3.2 4.5\nwait 0.5"));
        // Each tap at (3.2, 2.1) flips the sound, so three taps end with it off.
        Assert.Contains("dropdown_sound 'dropdown_soundOff'", Play.Dump("tap 3.2 2.1"));
        Assert.Contains("dropdown_sound 'dropdown_soundOn'", Play.Dump("tap 3.2 2.1"));
        Assert.Contains("dropdown_sound 'dropdown_soundOff'", Play.Dump("tap 3.2 2.1"));
        Assert.DoesNotContain("dropdown_sound", Play.Dump("tap 3.2 4.5\nwait 0.5"));

        // The next run, with the same prefs.
        Engine.Reset();
        // Engine.Reset clears the running scenes but not the stored prefs, so the menu is reached
        // again from the first scene.
        Program.Begin(SceneTable.FirstScene, false);
        Play.Input(Play.ToMenu);
        // The third toggle left the sound off, and the new run reads it back.
        Assert.Contains("dropdown_sound 'dropdown_soundOff'", Play.Dump("tap 3.2 4.5\nwait 0.5"));
    }

    [Fact]
    public void DeviceGenerationPicksTheQualityLevel()
    {
        // The device is set before the start because the quality level is picked during start-up.
        Engine.SetDevice(iPhoneGeneration.iPhone5);
        try
        {
            Play.FromStart();
            Assert.Contains("Changing graphics quality level to 'iphone5'", Play.Log);
            Assert.False(QualitySetter.ShouldShowLoadingsToMenu);
        }
        finally
        {
            // The device, the loading flag and the quality level are static, so they are reset for
            // the tests that follow.
            Engine.SetDevice(iPhoneGeneration.Unknown);
            QualitySetter.ShouldShowLoadingsToMenu = true;
            QualitySettings.SetQualityLevel(QualitySetter.QualityLevelIpad, true);
        }
    }

    [Fact]
    public void BackKeyWaitsForARunningTransition()
    {
        Play.FromStart();
        // Back while the About screen loads: it loads all the same, and back then leaves it.
        string about = Play.Dump(Play.ToMenu + "\ntap 3.2 4.5\nwait 0.5\ntap 3.2 2.7\nwait 0.5\nkey escape\nwait 5");
        Assert.Contains("Analytics: EnteredScene AboutScene", about);
        Assert.Contains("AboutController/Solmerex 'about_btn_dratelio'", about);
        Assert.DoesNotContain("Error:", Play.Log);
        Assert.Contains("Analytics: EnteredScene MainScene", Play.Dump("key escape\nwait 5"));
    }

    [Fact]
    public void BackKeyOnTheMenuAsksToQuit()
    {
        Play.FromStart();
        string dialog = Play.Dump(Play.ToMenu + "\nkey escape\nwait 0.5");
        // Carriage returns are removed so the expected text with plain newlines matches whatever
        // line ending the dump uses.
        Assert.Contains("gui label 'Are you sure you want to quit?'\ngui button 'Yes'\ngui button 'No'", dialog.Replace("\r", ""));
        Assert.DoesNotContain("Menu/Level1 ", dialog);
        string back = Play.Dump("gui No\nwait 0.5");
        Assert.DoesNotContain("gui ", back);
        Assert.Contains("Menu/Level1 'anchor' at (-3.2, 0.75) alpha 1", back);
        // Answering No is logged as a failed lock screen.
        Assert.Contains("Analytics: LockScreenFail", Play.Log);
        Assert.Contains("Menu/Level11 'fox'", Play.Dump("drag 2 0 -2 0 0.3\nwait 1"));

        try
        {
            // Answering Yes asks the engine to quit and sets each Singleton's quitting flag.
            // ForgetQuit in the finally block clears those flags even when an assertion fails.
            Play.Input("key escape\nwait 0.5\ngui Yes");
            Assert.True(Engine.QuitRequested);
            Assert.Contains("Analytics: LockScreenSuccess", Play.Log);
        }
        finally
        {
            ForgetQuit();
        }
    }

    /// <summary>
    /// A new run starts with the game's statics afresh: the quitting flag of each Singleton is
    /// cleared for the tests that follow.
    /// </summary>
    private static void ForgetQuit()
    {
        // Every type in the assembly that defines Singleton<> is scanned, and each base-type chain
        // is walked up to its root.
        foreach (Type type in typeof(Singleton<>).Assembly.GetTypes())
        {
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                // Each closed Singleton<T> holds its own static field, so every constructed type
                // has to be reached. Open generic bases are skipped because their fields cannot be
                // set. A type reached twice is only set to false again.
                if (t.IsGenericType && !t.ContainsGenericParameters && t.GetGenericTypeDefinition() == typeof(Singleton<>))
                {
                    t.GetField("_applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                }
            }
        }
    }
}
