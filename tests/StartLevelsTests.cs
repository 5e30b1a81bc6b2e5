using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game scene through the start's own scene table: from the menu into a level, its puzzles,
/// its monster, the level changes, the drop-down and the boss level.
/// </summary>
public class StartLevelsTests
{
    /// <summary>
    /// Skips the comic, traces the rune, waits for the menu and opens level 1.
    /// </summary>
    private const string ToLevel1 = Play.ToMenu + "\ntap -3.2 0.75\nwait 5";
    private const string Next = "tap 3.04 -3.82\nwait 3";

    /// <summary>
    /// Both puzzles of level 1, then the time the monster takes to show and its gallery hint to
    /// close.
    /// </summary>
    private static void FinishLevel1()
    {
        Play.FromStart();
        Play.Input(ToLevel1);
        Play.Solve();
        Play.Input("wait 4");
        Play.Solve();
        Play.Input("wait 14");
    }

    [Fact]
    public void StrokeInNumberOrderSolvesThePuzzleAndALiftedOneStartsOver()
    {
        Play.FromStart();
        Dictionary<string, string> start = Play.Numbers(Play.Dump(ToLevel1));
        Assert.Equal(new[] { "1", "2", "3", "4" }, start.Keys.OrderBy(n => n));

        // The vertex of step 2 is the one of step 5: left, it shows 5; the one of step 1 is out of order.
        string drawing = Play.Dump("down " + start["1"] + "\nmove " + start["2"] + "\nmove " + start["3"]);
        Assert.Equal(new[] { "1", "3", "4", "5" }, Play.Numbers(drawing).Keys.OrderBy(n => n));
        Assert.Contains("line Gameflow/Temporary Line from (" + start["3"].Replace(" ", ", ") + ")", drawing);
        Play.Input("move " + start["1"]);
        Assert.Equal(2, Object.FindObjectsOfType<FinalEdgeView>().Length);
        string lifted = Play.Dump("up\nwait 0.5");
        Assert.Contains("Graph analytics: graph 1 Failure after", lifted);
        Assert.Empty(Object.FindObjectsOfType<FinalEdgeView>());
        Assert.All(Object.FindObjectsOfType<VertexView>(), v => Assert.Equal(VertexView.States.Open, v.state));
        Assert.Equal(new[] { "1", "2", "3", "4" }, Play.Numbers(lifted).Keys.OrderBy(n => n));

        Play.Solve();
        Assert.Contains("Graph completion: graph 1 solved", Play.Log);
    }

    [Fact]
    public void SolvedPuzzleMarksItsDotAndTheLevelGoesOnToItsNextPuzzle()
    {
        Play.FromStart();
        string first = Play.Dump(ToLevel1);
        Assert.Contains("Progress Indicator/dot #1 'level_progress0'", first);
        Assert.Contains("Progress Indicator/dot #2 'level_progress1'", first);

        Play.Solve();
        string second = Play.Dump("wait 4");
        Assert.Contains("Progress Indicator/dot #1 'level_progress1'", second);
        Assert.Contains("Progress Indicator/dot #2 'level_progress2'", second);
        Assert.Contains("Graph analytics: graph 2 SetLevel", second);
        Assert.Contains("Gameflow/Vertices/vertex 4 'game_vertex'", second);
    }

    [Fact]
    public void FinishedLevelIsSavedAndReleasesAMonsterThatAnswersTaps()
    {
        FinishLevel1();
        Assert.Equal(MenuElementState.Just_completed, MenuData.Instance.LevelState(1));
        Assert.Equal(MenuElementState.Current, MenuData.Instance.LevelState(2));
        var monster = Object.FindObjectOfType<GameMonster>();
        Assert.True(monster.AnimationFrame >= 2);

        string tapped = Play.Dump("tap 0 0");
        Assert.Contains("Analytics: MonsterPressed 1", tapped);
        Assert.Contains("tap_ovalformed", tapped);
        Assert.True(monster.AnimationFrame < 2);

        // The next run, with the same prefs.
        Engine.Reset();
        Program.Begin(SceneTable.FirstScene, false);
        string menu = Play.Dump(Play.ToMenu);
        Assert.Contains("Menu/Level1 'anchor-fill'", menu);
        Assert.Contains("Menu/Level2/Glow 'fox-glow'", menu);
    }

    [Fact]
    public void NextAndSwipesChangeToOpenLevelsOnly()
    {
        FinishLevel1();
        Assert.Contains("Pager/page #2 'game_pageDot' at (-3.38, -4.7) alpha 1", Play.Dump(Next));
        Assert.Contains("Graph analytics: graph 3 SetLevel", Play.Log);

        Play.Input("drag 2 -3.5 -2 -3.5 0.1\nwait 3");
        Assert.Equal(2, CurrentLevelNumber.Instance.levelID);
        Assert.DoesNotContain("graph 5 SetLevel", Play.Log);

        Play.Input("drag -2 -3.5 2 -3.5 0.1\nwait 3");
        Assert.Equal(1, CurrentLevelNumber.Instance.levelID);
        Assert.Contains("Graph analytics: graph 1 SetLevel", Play.Log.Substring(Play.Log.IndexOf("graph 3 SetLevel")));
    }

    [Fact]
    public void DropDownPausesThePuzzleAndLeadsToTheMenuWithTheNewState()
    {
        FinishLevel1();
        Play.Input(Next + "\ntap 3.2 4.5\nwait 1");
        Play.Solve();
        Assert.Contains("Progress Indicator/dot #1 'level_progress0' at (3.4, 4.44) alpha 0", Play.Dump("wait 1"));
        Assert.DoesNotContain("graph 3 InteractionBegin", Play.Log);

        string menu = Play.Dump("tap 3.2 3.89\nwait 8");
        Assert.Contains("Menu/Level1 'anchor-fill'", menu);
        Assert.Contains("Menu/Level2/Glow 'fox-glow'", menu);
        Assert.DoesNotContain("Gameflow/", menu);
    }

    [Fact]
    public void BossLevelOpensFromLevel30OnlyOnceEveryLevelIsDone()
    {
        Play.FromStartWith(Enumerable.Repeat("finished", 29).Append("current").ToArray());
        Play.Input(Play.ToMenu + "\ndrag 2 0 -2 0 0.3\nwait 1\ndrag 2 0 -2 0 0.3\nwait 1\ntap 3.2 -0.9\nwait 5");
        // A left swipe from the unsolved level 30 is refused while the boss level is closed.
        Play.Input("drag 2 -3.5 -2 -3.5 0.1\nwait 3");
        Assert.Equal(30, CurrentLevelNumber.Instance.levelID);
        Assert.DoesNotContain("graph 61 SetLevel", Play.Log);

        Play.Solve();
        Play.Input("wait 4");
        Play.Solve();
        Play.Input("wait 14\n" + Next);
        Assert.Contains("Graph analytics: graph 61 SetLevel", Play.Log);
    }
}
