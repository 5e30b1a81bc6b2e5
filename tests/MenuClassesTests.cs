/*
 * Drives the level menu, a tappable button, background music and the loading screen through engine
 * steps. CreateMenu stores a levels list under LevelsData in PlayerPrefs before MenuData reads the
 * levels resource. It then builds a MenuController with five blank sprites named for the icon's
 * forms. Look reads back the sprite names a level button shows, and Tap presses and lifts one
 * finger over two engine steps. The menu and button tests start with Play.BeginWithCamera, because
 * Tap projects through Camera.main.
 */
using System.Text;
using UnityEngine;
using Xunit;

public class MenuClassesTests
{
    /// <summary>
    /// Levels 1..count, all with the "fox" icon, in the given states (the rest disabled).
    /// </summary>
    private static MenuController CreateMenu(int count, params string[] states)
    {
        StringBuilder levels = new StringBuilder();
        for (int i = 1; i <= count; i++)
        {
            // Levels past the given states default to disabled; with count 4 and two states,
            // levels 3 and 4 are disabled.
            string state = i <= states.Length ? states[i - 1] : "disabled";
            // Builds one JSON member per level, such as "2":{"state":"current","icon":"fox"}, with
            // a comma before every member but the first.
            levels.Append((i > 1 ? "," : "") + "\"" + i + "\":{\"state\":\"" + state + "\",\"icon\":\"fox\"}");
        }
        // Given as saved progress, which MenuData reads in place of its levels file.
        PlayerPrefs.SetString("LevelsData", "{\"levels\":{" + levels + "}}");
        MenuData.Instance.StartWithFile(Resources.Load<TextAsset>("levels"));

        MenuController menu = new GameObject("Menu").AddComponent<MenuController>();
        // The icon, its fill, glow and fill-glow forms, and boss; Look expects the button and its
        // first child to show sprites from this list, by name.
        foreach (string name in new[] { "fox", "fox-fill", "fox-glow", "fox-fill-glow", "boss" })
        {
            // A 100-pixel texture at 100 pixels per unit with a centre pivot; the tap test relies
            // on the sprite covering one unit square around its object.
            Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100);
            sprite.name = name;
            menu.Sprites.Add(sprite);
        }
        return menu;
    }

    private static string Look(int levelID)
    {
        Transform button = GameObject.Find("Level" + levelID).transform;
        // The glow is the sprite of the button's first child, and an empty glow adds nothing after
        // the plus, so "fox+" means no glow sprite.
        Sprite glow = button.GetChild(0).GetComponent<SpriteRenderer>().sprite;
        return button.GetComponent<SpriteRenderer>().sprite.name + "+" + (glow == null ? "" : glow.name);
    }

    private static void Tap(Vector3 world)
    {
        // The finger is down for one step and gone for the next, so the press and the release each
        // fall in a frame of their own.
        Engine.Fingers.Add(Camera.main.WorldToScreenPoint(world));
        Engine.Step();
        Engine.Fingers.Clear();
        Engine.Step();
    }

    [Fact]
    public void LevelButtonShowsTheSpritesOfItsState()
    {
        Play.BeginWithCamera();
        MenuController menu = CreateMenu(4, "disabled", "current", "just_completed", "finished");
        menu.Initialize();

        // Expected looks: disabled shows the plain icon with no glow, current adds the glow,
        // just_completed shows the fill with its glow, and finished shows the fill alone.
        Assert.Equal("fox+", Look(1));
        Assert.Equal("fox+fox-glow", Look(2));
        Assert.Equal("fox-fill+fox-fill-glow", Look(3));
        Assert.Equal("fox-fill+", Look(4));

        // A saved change reaches the menu through MenuData.
        MenuData.Instance.MarkLevelAsFinished(2);
        // Read right after the call, with no engine step between, so the button must change at
        // once.
        Assert.Equal("fox-fill+", Look(2));
    }

    [Fact]
    public void ButtonIsClickedByATapOnItsSpriteOnly()
    {
        Play.BeginWithCamera();
        GameObject buttonObject = new GameObject("Button");
        // At x = 2, a one-unit sprite spans 1.5 to 2.5 across and -0.5 to 0.5 up.
        buttonObject.transform.position = new Vector3(2, 0, 0);
        buttonObject.AddComponent<SpriteRenderer>();
        Button button = buttonObject.AddComponent<Button>();
        // Both states use one sprite, so the hit area is the same whether the button is pressed or
        // not.
        button.NormalSprite = button.ActiveSprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100);
        int clicks = 0;
        button.OnButtonClicked += b => clicks++;
        Engine.Step();

        // (2.4, -0.4) lies inside the square, 0.1 from its right and bottom edges, and counts one
        // click.
        Tap(new Vector3(2.4f, -0.4f, 0));
        Assert.Equal(1, clicks);
        // (2.6, 0) is 0.1 past the right edge at 2.5, so the count must stay at 1 although the
        // point is only 0.6 from the centre.
        Tap(new Vector3(2.6f, 0, 0));
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void BackgroundMusicFadesInAtItsOwnVolumeAndADelayedOneLeavesALaterTrackAlone()
    {
        Play.Begin();
        AudioController audio = AudioController.Instance;
        AudioClip menu = AudioClip.Create("menu", 100f);
        AudioClip game = AudioClip.Create("game", 100f);

        // Asked for while another track plays, a track fades in at its own volume.
        audio.PlayBackgroundMusic(menu, 0.5f, 0.35f);
        Engine.Run(1);
        audio.PlayBackgroundMusic(game, 0.5f, 0.8f);
        Engine.Run(2);
        // Within 2 seconds the second track's volume must reach its own 0.8 to three places, not
        // stay at the 0.35 given to the first track.
        Assert.Equal(0.8f, audio.GetVolume(game), 3);

        // A track replaced before its delay is up does not take over the new one when it is.
        audio.StopBackgroundMusic();
        Engine.Run(1);
        // The menu track gets a fourth argument of 2, and the game track is requested right after
        // with no time between; 3 seconds later, past that 2, the game track must still be at 0.8.
        audio.PlayBackgroundMusic(menu, 0.5f, 0.35f, 2f);
        audio.PlayBackgroundMusic(game, 0.5f, 0.8f);
        Engine.Run(3);
        Assert.Equal(0.8f, audio.GetVolume(game), 3);
    }

    [Fact]
    public void CongratLoadingLabelHidesWhenNoOtherLabelWasEverShown()
    {
        Play.FromStart();
        Play.Input("wait 3");
        LoadingManager.Instance.Show(LoadingMode.Congrat);
        // The dump taken with a wait of 1 is expected to list LabelLoading2 with its text key, at
        // the origin and fully opaque.
        Assert.Contains("LabelLoading2 'loadingLabel_2' at (0, 0) alpha 1", Play.Dump("wait 1"));

        LoadingManager.Instance.Hide();
        // Half a second after Hide, the label must be gone from the dump entirely.
        Assert.DoesNotContain("LabelLoading2", Play.Dump("wait 0.5"));
    }
}
