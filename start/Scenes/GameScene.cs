using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// The game, loaded over the base scene: the puzzle (the gameflow with its view and analytics,
    /// and the vertex prefabs), then the game controller with the Next button, the level pager, the
    /// monster, particle and dust prefabs and the music. The puzzle comes first, as the controller
    /// loads the level's first puzzle through it when it starts. Each goes when a later scene
    /// takes over.
    /// </summary>
    private static void BuildGameScene()
    {
        var graph = GameflowObject();
        var flow = graph.GetComponent<GameflowController>();
        flow.UseRemoteController = true;
        graph.AddComponent<DestroyerChild>();

        var next = new GameObject("Next");
        next.AddComponent<SpriteRenderer>().sprite = GameSprite("game_next", 128);
        var nextPosition = next.AddComponent<RelativePosition>();
        nextPosition.GravityX = RelativePosition.XGravity.Right;
        nextPosition.GravityY = RelativePosition.YGravity.Bottom;
        nextPosition.Position = new Vector2(-1.6f, 2.6f);
        var buttonNext = next.AddComponent<MyMenuItem>();

        // Its loading-screen child is switched on only when the game is left.
        var pager = Place("Pager", null, 0f, -4.7f).AddComponent<PageIndicator>();
        pager.DotSprite = GameSprite("game_pageDot", 16);
        pager.gameObject.AddComponent<LoadingManagerChild>().enabled = false;
        pager.gameObject.AddComponent<DestroyerChild>();

        var controllerObject = new GameObject("GameController");
        var controller = controllerObject.AddComponent<GameController>();
        controller.GFController = flow;
        controller.ButtonNext = buttonNext;
        controller.Pager = pager;
        controller.MonsterPrefab = MonsterPrefab("Monster");
        controller.ParticleStars = Particles("ParticleStars", 20f);
        controller.ParticleBlured = Particles("ParticleBlured", 10f);
        controller.DustWhite1 = Engine.CreatePrefab("DustWhite1");
        controller.GameBackSound = AudioClip.Create("game_back", 120f);
        controller.EvilSound = AudioClip.Create("evil", 3f);
        controllerObject.AddComponent<DestroyerChild>();
    }

    /// <summary>
    /// The puzzle object: the graph view with its vertex prefabs, its analytics and the game flow.
    /// </summary>
    private static GameObject GameflowObject()
    {
        var graph = new GameObject("Gameflow");
        var view = graph.AddComponent<CharmedGraphView>();
        view.TaskAppearing = AudioClip.Create("task_appearing", 1f);
        view.GraphMatching = AudioClip.Create("graph_matching", 2.5f);
        view.edgeFinalLine = new Material { name = "edgeFinalLine" };
        view.edgeFinalEndCap = new Texture2D(32, 32);
        view.NumbersFont = new Font { name = "NumbersFont" };

        var plain = Engine.CreatePrefab("DefaultVertex").AddComponent<DefaultVertexView>();
        plain.openSprite = GameSprite("game_vertex", 128);
        plain.openColor = Color.white;
        view.DefaultVertexPrefab = plain.gameObject;

        var flipping = Engine.CreatePrefab("FlippingVertex").AddComponent<FlippingVertexView>();
        flipping.openSprite = GameSprite("game_vertexFlip", 128);
        flipping.openColor = Color.white;
        flipping.flipSprite = GameSprite("game_vertexFlipArrow", 128);
        flipping.flipColor = Color.white;
        view.FlippingVertexPrefab = flipping.gameObject;

        graph.AddComponent<GraphAnalyticsData>();
        graph.AddComponent<GameflowController>();
        return graph;
    }

    /// <summary>
    /// The monster a finished level releases, with its dust and its sounds.
    /// </summary>
    private static GameObject MonsterPrefab(string name)
    {
        var monster = Engine.CreatePrefab(name).AddComponent<GameMonster>();
        monster.Dust1 = Engine.CreatePrefab("Dust1");
        monster.Dust2 = Engine.CreatePrefab("Dust2");
        monster.Dust3 = Engine.CreatePrefab("Dust3");
        monster.DustSound = AudioClip.Create("dust", 1.5f);
        monster.MonsterReleasingSound = AudioClip.Create("monster_releasing", 2f);
        monster.OnTap_Cat = AudioClip.Create("tap_cat", 1.2f);
        monster.OnTap_MiniU = AudioClip.Create("tap_miniu", 1.2f);
        monster.OnTap_Nut = AudioClip.Create("tap_nut", 1.2f);
        monster.OnTap_OctopusFrog = AudioClip.Create("tap_octopusfrog", 1.2f);
        monster.OnTap_OvalFormed = AudioClip.Create("tap_ovalformed", 1.2f);
        monster.OnTap_Sun = AudioClip.Create("tap_sun", 1.2f);
        monster.OnTap_Bird = AudioClip.Create("tap_bird", 1.2f);
        monster.OnTap_Dolphin = AudioClip.Create("tap_dolphin", 1.2f);
        monster.OnTap_Rabbit = AudioClip.Create("tap_rabbit", 1.2f);
        monster.OnTap_SpheresFromed = AudioClip.Create("tap_spheresformed", 1.2f);
        return monster.gameObject;
    }

    private static GameObject Particles(string name, float emissionRate)
    {
        var particles = Engine.CreatePrefab(name);
        particles.AddComponent<ParticleSystem>().emissionRate = emissionRate;
        particles.AddComponent<Renderer>();
        return particles;
    }

    /// <summary>
    /// A blank square sprite, as a sprite asset the inspector points at.
    /// </summary>
    private static Sprite GameSprite(string name, int size)
    {
        Sprite sprite = Sprite.Create(new Texture2D(size, size), new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100);
        sprite.name = name;
        return sprite;
    }
}
