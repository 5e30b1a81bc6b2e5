/*
 * Runs the About screen, the gallery, the full-size monster preview and the world repaint by
 * script. Play.FromStartWith sets the stored state of levels 1, 2 and on, in that order, and
 * Play.Boss starts a run at the boss. Single dump lines are picked out with Line so that one
 * sprite's alpha, or the playing sounds, can be checked alone. ToAbout and ToGallery open the
 * drop-down and tap one item in it, differing only in the item's height and the load time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The About screen, the gallery, the full-size monster and the world they recolour, through the
/// start's own scene table.
/// </summary>
public class StartScreensTests
{
    /// <summary>
    /// Opens the drop-down, taps the About item at (3.2, 2.7) and allows 5 s for the load.
    /// </summary>
    private const string ToAbout = "tap 3.2 4.5\nwait 0.5\ntap 3.2 2.7\nwait 5";
    /// <summary>
    /// The gallery item sits at (3.2, 3.3), and the gallery needs 7 s to come up.
    /// </summary>
    private const string ToGallery = "tap 3.2 4.5\nwait 0.5\ntap 3.2 3.3\nwait 7";

    /// <summary>
    /// The first printed line that holds the fragment, which must be there.
    /// </summary>
    private static string Line(string dump, string fragment)
    {
        // First throws when no line holds the fragment, so a missing line fails the test right
        // here.
        return dump.Split('\n').First(line => line.Contains(fragment));
    }

    [Fact]
    public void AboutOpensFromTheDropDownItsButtonsOpenTheLinksAndALowFingerResetsProgress()
    {
        // Levels 1 and 2 are finished and level 3 is current.
        Play.FromStartWith("finished", "finished", "current");
        string about = Play.Dump(Play.ToMenu + "\n" + ToAbout);
        Assert.Contains("Analytics: EnteredScene AboutScene", about);
        Assert.Contains("AboutController/Solmerex 'about_btn_dratelio' at (0, 1.5) alpha 1", about);
        Assert.Contains("about_back", Line(about, "sounds"));

        // The buttons at (0, 1.5) and (0, -1.2) each open one link.
        string links = Play.Dump("tap 0 1.5\ntap 0 -1.2");
        Assert.Contains("OpenURL: http://www.games-publisher.example/games/", links);
        Assert.Contains("OpenURL: https://play.google.com/store/apps/developer?id=Sample+Game+Studio", links);
        Assert.Contains("button_click", Line(links, "sounds"));
        Assert.DoesNotContain("failed to play sound", links);
        Assert.Equal(MenuElementState.Finished, MenuData.Instance.LevelState(1));

        // A tap near the bottom edge, at (0, -4.5), resets progress.
        Assert.Contains("Analytics: ProgressReset", Play.Dump("tap 0 -4.5"));
        Assert.Equal(MenuElementState.Current, MenuData.Instance.LevelState(1));
        // Range(2, 29) covers level 2 up to level 30.
        Assert.All(Enumerable.Range(2, 29), id => Assert.Equal(MenuElementState.Disabled, MenuData.Instance.LevelState(id)));
    }

    [Fact]
    public void GalleryShowsTheReleasedMonstersRepaintsTheNewOneAndATapPlaysAMonster()
    {
        // Levels 1 to 3 are finished, level 4 was just completed and level 5 is current.
        Play.FromStartWith("finished", "finished", "finished", "just_completed", "current");
        // A monster repainted on an earlier visit shows repainted throughout, with no fade of its own.
        string opening = Play.Dump(Play.ToMenu + "\n" + ToGallery.Replace("wait 7", "wait 4.5"));
        Assert.Contains("alpha 1", Line(opening, "Normal/Monster/Body 'm19_body' at (-3, 3."));
        Assert.Contains("Analytics: EnteredScene GalleryScene", opening);
        string gallery = Play.Dump("wait 2.5");
        Assert.Contains("GalleryController/gallery_back 'gallery_back' at (0, 0) alpha 1", gallery);
        Assert.Contains("alpha 1", Line(gallery, "Normal/Monster/Body 'm19_body' at (-3, 3."));
        Assert.Contains("alpha 1", Line(gallery, "Normal/Monster/Body 'm26_body' at (0"));
        Assert.Contains("alpha 1", Line(gallery, "Dark/Monster/Body 'm41_body_dark' at (3, 3."));
        // Monster 41 shows only its dark body.
        Assert.DoesNotContain("'m41_body'", gallery);

        int told = 0;
        // The handler counts how often the event fires during the repaint.
        Object.FindObjectOfType<GalleryMonstersManager>().Event_AllNeededMonstersRepainted += (s, e) => told++;
        string repainted = Play.Dump("wait 4");
        Assert.Equal(1, told);
        // The repaint turns the just-completed level into a finished one.
        Assert.Equal(MenuElementState.Finished, MenuData.Instance.LevelState(4));
        Assert.Contains("alpha 1 ", Line(repainted, "Normal/Monster/Body 'm12_body'"));
        // The trailing space stops "alpha 0" from matching a value still mid-fade, such as 0.5.
        Assert.Contains("alpha 0 ", Line(repainted, "Dark/Monster/Body 'm12_body_dark'"));

        // Monster 41 is the one at (3, 3.5) that the next tap hits. Its Tap flag is set by the tap
        // and cleared within 1.1 s.
        var tapped = Object.FindObjectsOfType<GalleryMonster>().First(m => m.ID == 41).GetComponent<Animator>();
        string tap = Play.Dump("tap 3 3.5");
        Assert.Contains("gallery_nut", Line(tap, "sounds"));
        Assert.True(tapped.GetBool("Tap"));
        Play.Input("wait 1.1");
        Assert.False(tapped.GetBool("Tap"));
    }

    [Fact]
    public void ReleasedMonsterOpensFullSizeAndItsCloseButtonReturnsToTheGallery()
    {
        Play.FromStartWith("finished", "current");
        Play.Input(Play.ToMenu + "\n" + ToGallery);
        // Tapping monster 19 at (-3, 3.5) opens the preview, and the shown parts are the m1_ ones.
        string show = Play.Dump("tap -3 3.5\nwait 8");
        Assert.Contains("Analytics: OpenFullSizeMonsterPreview 19", show);
        Assert.Contains("ShownMonster(Clone)/Part: m1_", show);
        Assert.Contains("MonsterShowingController/ButtonClose 'monsterPreview_close' at (-3.34, 4.62) alpha 1", show);
        // The gallery monsters are gone while the preview shows.
        Assert.DoesNotContain("GalleryMonster(Clone)", show);

        // The close button's place, checked above, is tapped to go back.
        string gallery = Play.Dump("tap -3.34 4.62\nwait 7");
        Assert.Contains("Analytics: EnteredScene GalleryScene", gallery);
        Assert.DoesNotContain("ShownMonster", gallery);
        Assert.Contains("alpha 1", Line(gallery, "Normal/Monster/Body 'm19_body'"));
    }

    [Fact]
    public void BossRepaintsTheWorldLightWithCongratulationsAndLaterGalleriesStayLight()
    {
        Play.Boss();
        Assert.Contains("evil", Line(Play.Dump("wait 7.5"), "sounds"));
        // The repaint starts at 12 s; the fog's push takes half a second, and it fades out a second
        // after that.
        string repaint = Play.Dump("wait 5.7");
        Assert.Contains("Analytics: RepaintWorld", repaint);
        Assert.Contains("alpha 1 ", Line(repaint, "Fog/fog_1"));
        // 25 s in, the congratulations have faded in.
        string congrats = Play.Dump("wait 11.8");
        Assert.Contains("GalleryController/gallery_back 'gallery_back_1' at (0, 0) alpha 1", congrats);
        Assert.Contains("GalleryController/CongratText 'gallery_congratText' at (0, 0) alpha 1", congrats);
        // With every level finished, as a gallery visit before the boss leaves them, the repaint
        // starts on arrival and its music stays.
        Assert.Contains("main_happy", Line(congrats, "sounds"));
        Assert.Contains("WorldSky/Helper 'world_sky_1' at (0, 0) alpha 1", congrats);
        Assert.Contains("alpha 0", Line(congrats, "Fog/fog_1"));
        Assert.Contains("/Helper 'light_bat1_", congrats);

        // After the congratulations, a tap dismisses them.
        Assert.DoesNotContain("CongratText", Play.Dump("wait 3\ntap 0 0\nwait 1"));
        // The drop-down item at (3.2, 3.9) leads back to the menu, which keeps the happy music.
        string menu = Play.Dump("tap 3.2 4.5\nwait 0.5\ntap 3.2 3.9\nwait 6");
        Assert.Contains("main_happy", Line(menu, "sounds"));

        string gallery = Play.Dump(ToGallery);
        Assert.Contains("GalleryController/gallery_back 'gallery_back_1' at (0, 0) alpha 1", gallery);
        Assert.Contains("GalleryController/Blinks/Blink1 'galerry_sun_lights1'", gallery);
        Assert.Contains("WorldSky/Helper 'world_sky_1' at (0, 0) alpha 1", gallery);
        Assert.Contains("GalleryMonster(Clone)/m19_paint_dark 'm19_paint'", gallery);
        // A later visit shows the light world at once and does not log a second repaint.
        Assert.DoesNotContain("RepaintWorld", gallery);
        Assert.DoesNotContain("Error:", Play.Log);
    }

    [Fact]
    public void AboutMoreGamesButtonComesBackToItsPlaceAfterQuickDropDownToggles()
    {
        Play.FromStart();
        Play.Input(Play.ToMenu + "\n" + ToAbout);
        // Records the button's line, position and alpha included, before any toggling.
        string place = Line(Play.Dump(""), "ButtonMoreGames");
        // The drop-down opens again while the button still rises after its first closing.
        string toggled = Play.Dump("tap 3.2 4.5\nwait 0.5\ntap 3.2 4.5\nwait 0.5\ntap 3.2 4.5\nwait 0.5\ntap 3.2 4.5\nwait 3");
        // Four toggles half a second apart, followed by 3 s, bring the button back to exactly the
        // same line.
        Assert.Equal(place, Line(toggled, "ButtonMoreGames"));
    }

    [Fact]
    public void CongratulationsShowTheAdultTextAndLeavingWhileTheyFadeInReachesTheMenu()
    {
        Play.Boss();
        // The adult version is the manager's flag. Set before the repaint, it would hold the repaint
        // back for sprites that nothing here downloads, so it is set once the repaint has begun.
        Assert.Contains("Analytics: RepaintWorld", Play.Dump("wait 16.5"));
        Object.FindObjectOfType<GalleryMonstersManager>().IsAdultVersion = true;
        // 16.5 + 8.5 = 25 s, the same moment as in the earlier boss test.
        Assert.Contains("GalleryController/CongratText 'gallery_congratText' at (0, 0) alpha 1", Play.Dump("wait 8.5"));

        Play.Boss();
        // At 20.5 s the blur is half faded in, and escape is pressed during that fade.
        Assert.Contains("GalleryController/BluredBg 'galleryBlur' at (0, 0) alpha 0.5", Play.Dump("wait 20.5"));
        string menu = Play.Dump("key escape\nwait 6");
        Assert.Contains("Analytics: EnteredScene MainScene", menu);
        Assert.DoesNotContain("CongratText", menu);
        Assert.DoesNotContain("Error:", Play.Log);
    }

    [Fact]
    public void WorldRepaintedBeforeTheGameIsCompletedTurnsNormalAgain()
    {
        Play.FromStartWith("finished", "current");
        Play.Input(Play.ToMenu);
        RepaintingController world = GameObject.Find("RepaintingController").GetComponent<RepaintingController>();
        // The return value of Repaint is used as the seconds to wait; one more second puts the
        // dump past the end of the repaint.
        Assert.Contains("WorldSky/Helper 'world_sky_1' at (0, 0) alpha 1", Play.Dump("wait " + (world.Repaint() + 1)));

        world.RepaintNormal();
        // Without the helper, only the plain sky shows.
        Assert.Contains("WorldSky 'world_sky' at (0, 0) alpha 1", Play.Dump("wait 1.5"));
        Assert.DoesNotContain("Error:", Play.Log);
    }

    [Fact]
    public void MonsterShowWithoutADropDownMenuGoesCleanly()
    {
        Play.FromStart();
        // The controller is built by hand with only a close button, so neither the menu nor a
        // drop-down is present.
        GameObject show = new GameObject("MonsterShowingController");
        GameObject close = new GameObject("ButtonClose");
        close.AddComponent<SpriteRenderer>();
        close.AddComponent<KitsuneButton>();
        show.AddComponent<MonsterShowingController>().ButtonClose = close;
        // Stepping lets the new component start up, and the second step lets the Destroy take
        // effect; neither may log an error.
        Engine.Step();

        Object.Destroy(show);
        Engine.Step();
        Assert.DoesNotContain("Error:", Play.Log);
    }

    [Fact]
    public void BackKeyLeavesAboutAndTheGalleryForTheMenuAndTheMonsterForTheGallery()
    {
        Play.FromStartWith("finished", "current");
        Play.Input(Play.ToMenu + "\n" + ToAbout);
        // Escape leaves About for the menu.
        Assert.Contains("Analytics: EnteredScene MainScene", Play.Dump("key escape\nwait 5"));
        Play.Input(ToGallery);
        // Escape leaves the gallery for the menu.
        Assert.Contains("Analytics: EnteredScene MainScene", Play.Dump("key escape\nwait 6"));
        Play.Input(ToGallery + "\ntap -3 3.5\nwait 8");
        // From the monster preview, escape returns to the gallery.
        Assert.Contains("Analytics: EnteredScene GalleryScene", Play.Dump("key escape\nwait 7"));
    }
}
