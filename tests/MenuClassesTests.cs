using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class MenuClassesTests : IDisposable
{
    private readonly string _assetsPath = Engine.AssetsPath;

    public void Dispose()
    {
        Engine.AssetsPath = _assetsPath;
    }

    /// <summary>
    /// Resources come from a fresh folder, put back for the other tests by Dispose.
    /// </summary>
    private static void Setup()
    {
        Play.Begin();
        string folder = Directory.CreateTempSubdirectory("assets").FullName;
        Engine.AssetsPath = folder;
        Directory.CreateDirectory(Path.Combine(folder, "Resources", "T"));

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0, 0, -10);
        cameraObject.AddComponent<Camera>().orthographic = true;
        new GameObject("EasyTouch").AddComponent<EasyTouch>();
    }

    private static void WriteResource(string name, byte[] bytes)
    {
        File.WriteAllBytes(Path.Combine(Engine.AssetsPath, "Resources", name), bytes);
    }

    /// <summary>
    /// Levels 1..count, all with the "fox" icon, in the given states (the rest disabled).
    /// </summary>
    private static MenuController CreateMenu(int count, params string[] states)
    {
        StringBuilder levels = new StringBuilder();
        for (int i = 1; i <= count; i++)
        {
            string state = i <= states.Length ? states[i - 1] : "disabled";
            levels.Append((i > 1 ? "," : "") + "\"" + i + "\":{\"state\":\"" + state + "\",\"icon\":\"fox\"}");
        }
        string json = "{\"levels\":{" + levels + "}}";
        WriteResource("levels.txt", Encoding.UTF8.GetBytes(json));
        // Also given as saved progress, which MenuData reads in place of its levels file.
        PlayerPrefs.SetString("LevelsData", json);
        MenuData.Instance.StartWithFile(Resources.Load<TextAsset>("levels"));

        MenuController menu = new GameObject("Menu").AddComponent<MenuController>();
        foreach (string name in new[] { "fox", "fox-fill", "fox-glow", "fox-fill-glow", "boss" })
        {
            Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100);
            sprite.name = name;
            menu.Sprites.Add(sprite);
        }
        return menu;
    }

    private static string Look(int levelID)
    {
        Transform button = GameObject.Find("Level" + levelID).transform;
        Sprite glow = button.GetChild(0).GetComponent<SpriteRenderer>().sprite;
        return button.GetComponent<SpriteRenderer>().sprite.name + "+" + (glow == null ? "" : glow.name);
    }

    private static void Tap(Vector3 world)
    {
        Engine.Fingers.Add(Camera.main.WorldToScreenPoint(world));
        Engine.Step();
        Engine.Fingers.Clear();
        Engine.Step();
    }

    [Fact]
    public void LevelButtonShowsTheSpritesOfItsState()
    {
        Setup();
        MenuController menu = CreateMenu(4, "disabled", "current", "just_completed", "finished");
        menu.Initialize();

        Assert.Equal("fox+", Look(1));
        Assert.Equal("fox+fox-glow", Look(2));
        Assert.Equal("fox-fill+fox-fill-glow", Look(3));
        Assert.Equal("fox-fill+", Look(4));

        // A saved change reaches the menu through MenuData.
        MenuData.Instance.MarkLevelAsFinished(2);
        Assert.Equal("fox-fill+", Look(2));
    }

    [Fact]
    public void OnlyTheButtonOfAnOpenLevelRaisesTheClick()
    {
        Setup();
        MenuController menu = CreateMenu(3, "finished", "disabled", "current");
        menu.Initialize();
        menu.ShowButtons(0f);
        List<int> clicked = new List<int>();
        menu.OnMenuButtonClicked += id => clicked.Add(id);
        Engine.Step();

        Tap(GameObject.Find("Level2").transform.position);
        Assert.Empty(clicked);
        Tap(GameObject.Find("Level3").transform.position);
        Tap(GameObject.Find("Level1").transform.position);
        Assert.Equal(new[] { 3, 1 }, clicked);

        menu.HideButtons(0f, true);
        Tap(GameObject.Find("Level3").transform.position);
        Assert.Equal(2, clicked.Count);
    }

    [Fact]
    public void PagingStopsAtTheFirstAndTheLastPage()
    {
        Setup();
        MenuController menu = CreateMenu(25, "current");
        menu.UpdateData();

        menu.SetPageByLevel(1);
        Assert.False(menu.CanScrollRight());
        menu.ScrollRight(0f);
        Assert.Equal(1, menu.GetCurrentPage());

        menu.ScrollLeft(0f);
        menu.ScrollLeft(0f);
        Assert.False(menu.CanScrollLeft());
        menu.ScrollLeft(0f);
        Assert.Equal(3, menu.GetCurrentPage());

        menu.SetPageByLevel(12);
        Assert.Equal(2, menu.GetCurrentPage());
        Assert.True(menu.CanScrollLeft() && menu.CanScrollRight());
        menu.SetPageByLevel(31);
        Assert.Equal(3, menu.GetCurrentPage());
    }

    [Fact]
    public void ButtonIsClickedByATapOnItsSpriteOnly()
    {
        Setup();
        GameObject buttonObject = new GameObject("Button");
        buttonObject.transform.position = new Vector3(2, 0, 0);
        buttonObject.AddComponent<SpriteRenderer>();
        Button button = buttonObject.AddComponent<Button>();
        button.NormalSprite = button.ActiveSprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100);
        int clicks = 0;
        button.OnButtonClicked += b => clicks++;
        Engine.Step();

        Tap(new Vector3(2.4f, -0.4f, 0));
        Assert.Equal(1, clicks);
        Tap(new Vector3(2.6f, 0, 0));
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void TracedRuneReportsItsProgressThenCompletesAndIsRemoved()
    {
        Setup();
        WriteResource("T/t.bytes", new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 128, 0, 0, 0, 64 });
        string atlas = "{\"frames\":{\"game_dot.png\":{\"frame\":{\"x\":0,\"y\":0,\"w\":64,\"h\":64}},\"game_lightDot.png\":{\"frame\":{\"x\":64,\"y\":0,\"w\":64,\"h\":64}}},"
            + "\"meta\":{\"image\":\"t.png\",\"format\":\"RGBA8888\",\"size\":{\"w\":128,\"h\":64}}}";
        foreach (string suffix in new[] { "~iphone", "@2x~iphone", "-568h@2x", "~ipad", "@2x~ipad" })
        {
            WriteResource("T/t_info" + suffix + ".txt", Encoding.UTF8.GetBytes(atlas));
        }
        TPSpritePool.Instance.LoadAtlas("T/t_info");

        VerticesManager rune = new GameObject("Rune").AddComponent<VerticesManager>();
        List<string> events = new List<string>();
        float progress = -1;
        rune.Event_SetProcentOfRuneCompletion += (s, e) => progress = e.ProcentOfRuneCompletion;
        rune.Event_RuneComplete += (s, e) => events.Add("complete");
        rune.Event_ShowMagicStar += (s, e) => events.Add("star");
        rune.Event_VerticesRemoved += (s, e) => events.Add("removed");
        Vector3 first = new Vector3(0, 1, 0);
        Vector3 second = new Vector3(0, -2, 0);
        rune.ShowVerticesForSplash(new List<Vector3> { Vector3.one, Vector3.one }, new List<int> { 1, 2 },
            new List<VertexInfo> { new VertexInfo { ID = 1, position = first }, new VertexInfo { ID = 2, position = second } });
        Engine.Run(0.5f);

        // A stroke let go half way is dropped.
        Engine.Fingers.Add(Camera.main.WorldToScreenPoint(first));
        Engine.Step();
        Assert.Equal(0f, progress);
        Engine.Fingers[0] = Camera.main.WorldToScreenPoint(new Vector3(0.3f, -0.5f, 0));
        Engine.Step();
        Assert.Equal(0.5f, progress, 2);
        Engine.Fingers.Clear();
        Engine.Step();
        Assert.Equal(0f, progress);
        Assert.Empty(events);

        Engine.Fingers.Add(Camera.main.WorldToScreenPoint(first));
        Engine.Step();
        Engine.Fingers[0] = Camera.main.WorldToScreenPoint(second);
        Engine.Step();
        Engine.Fingers.Clear();
        Engine.Step();
        Assert.Equal(1f, progress);
        Assert.Equal(new[] { "complete" }, events);

        rune.ShowCompleteState(new Vector3(0, -3, 0));
        Engine.Run(10f);
        Assert.Equal(new[] { "complete", "star", "removed" }, events);
        Assert.Null(GameObject.Find("VERTEX1"));
    }
}
