/*
 * Runs the developer tools: the debug panel, which marks all levels finished or resets them, the
 * gameflow tool, which logs graph analytics, and the monsters viewer, which steps through levels.
 */
using Xunit;

/// <summary>
/// The developer tools, each in its own setting: MenuData's debug panel with the start's --debug,
/// and the two tool scenes with its --scene.
/// </summary>
public class ToolsTests
{
    [Fact]
    public void DebugPanelFinishesAndResetsAllLevels()
    {
        Play.FromStart(SceneTable.FirstScene, debug: true);
        // The short wait lets the panel show before its button is pressed.
        Play.Input("wait 0.2\ngui Finished");
        Assert.True(MenuData.Instance.IsGameCompleted);

        Play.Input("gui Reset");
        Assert.False(MenuData.Instance.IsGameCompleted);
        // A reset leaves only level 1 current.
        Assert.Equal(MenuElementState.Current, MenuData.Instance.LevelState(1));
        Assert.Equal(MenuElementState.Disabled, MenuData.Instance.LevelState(2));
    }

    [Fact]
    public void GameflowToolAsksForRatingAfterASolveThenMovesOn()
    {
        Play.FromStart(SceneTable.GameflowTool);
        string panel = Play.Dump("wait 0.5");
        Assert.Contains("gui button 'give up'", panel);
        Assert.Contains("gui label 'Graph #1, unsolved", panel);
        Play.Solve();
        Play.Input("wait 3");
        Assert.Contains("graph 1 Success", Play.Log);

        // After a solve: next, then difficulty easy, then a three-star rating.
        Play.Input("gui next\ngui difficulty\ngui easy\ngui rate\ngui ★★★");
        // The two ratings must appear in this order and be followed at once by graph 2.
        Assert.Contains("graph 1 Difficulty easy\nGraph analytics: graph 1 Like great\nGraph analytics: graph 2 SetLevel",
            Play.Log.Replace("\r", ""));
    }

    [Fact]
    public void MonstersViewerReplacesTheMonsterWithTheNextLevels()
    {
        Play.FromStart(SceneTable.MonstersViewer);
        // Next replaces the monster, and the dump prints the viewer's parts to the log.
        Play.Input("wait 0.1\ngui Next\nwait 5\ndump");
        Assert.Contains("CurrentMonsterIndex = 4", Play.Log);
        Assert.Contains("Part: m4_game_body 'm4_game_body'", Play.Log);
        Assert.DoesNotContain("Part: m1_", Play.Log);
    }
}
