/*
 * Builds the comics scene out of bare GameObjects and components, wiring each field by hand. The
 * order matters wherever one object is handed to another. The logo and drop-down menu must exist
 * before the TransitionController and LoadingManager that hold them, and the splash and world
 * visuals are built before the ComicsController. Filler makes the black sheets used by the loading
 * manager and the comic, and BuildSplash gives the splash its rune, arrows, magic and black hole
 * as prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// Camera numbers the layered world is drawn with.
    /// </summary>
    private static readonly int[] _cameraNumbers = { 4, 6, 9, 11, 13, 15, 16, 17 };

    /// <summary>
    /// The comics scene. It stays loaded under every later scene, so it also holds what outlives
    /// them: the camera rig, the sound, the transitions and loading screen, the logo, the drop-down
    /// menu, the touch input, and the rune splash that starts once the comic has handed over.
    /// </summary>
    private static void BuildBaseScene()
    {
        MainCamera();
        new GameObject("EasyTouch").AddComponent<EasyTouch>();
        new GameObject("AudioController").AddComponent<AudioController>();

        var cameras = new GameObject("CamerasController");
        cameras.AddComponent<CamerasController>();
        // One child camera per entry, on layer 10 + i: entry 4 gets layer 10 and entry 17 gets
        // layer 17, so the eight cameras take layers 10 to 17 in order.
        for (int i = 0; i < _cameraNumbers.Length; i++)
        {
            var cameraObject = Place("Camera " + _cameraNumbers[i], cameras);
            cameraObject.layer = 10 + i;
            cameraObject.AddComponent<Camera>().fieldOfView = 1f;
            var controller = cameraObject.AddComponent<PerspectiveCameraController>();
            controller.ObjectsToDraw = new List<GameObject>();
            controller.DistanceBetweenStops = 10f;
            controller.CameraAlign = CameraMovingAlign.Center;
            controller.CameraNumber = _cameraNumbers[i];
        }

        var logo = Place("game-logo", null, 0f, 3.5f);
        // Starts fully transparent, so the logo is present but not seen.
        logo.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
        logo.AddComponent<SpriteSetter>().SpriteName = "game-logo.png";
        logo.AddComponent<LoadingManagerChild>();

        var dropDownObject = Place("Dropdown menu", null, 3.2f, 4.5f);
        dropDownObject.tag = "Drop Down Menu";
        // 'Controlls' here is a layer name, while 'Controls' below is a sorting layer name; the
        // two are looked up in separate lists.
        dropDownObject.layer = LayerMask.NameToLayer("Controlls");
        var dropDownMenu = dropDownObject.AddComponent<DropDownMenu>();
        dropDownMenu.ButtonClickSound = AudioClip.Create("button_click", 0.3f);

        // Both the logo and the menu must already exist, which is why they are built first.
        var transition = new GameObject("TransitionController").AddComponent<TransitionController>();
        transition.Logo = logo;
        transition.ShortTransitionSound = AudioClip.Create("transition_short", 1.5f);
        transition.LongTransitionSound = AudioClip.Create("transition_long", 3f);
        transition.DropDownMenu = dropDownMenu;

        var loading = new GameObject("LoadingManager");
        var loadingManager = loading.AddComponent<LoadingManager>();
        // Alpha 0, so the darkening sheet starts invisible; it sits on the 'Dropdown menu' sorting
        // layer at order 4, under the LoadingManager object.
        loadingManager.BackgroundDarkner = Filler("BackgroundDarkner", loading, "Dropdown menu", 4, 0f);
        loadingManager.DropDownMenu = dropDownMenu;

        BuildSplash();
        BuildWorldVisuals();

        var comics = new GameObject("ComicsController").AddComponent<ComicsConstroller>();
        // Opaque black (alpha 1) on sorting layer Controls; the controller keeps the GameObject,
        // not the TiledSprite.
        comics.ObjectToShowBack = Filler("ComicsBack", comics.gameObject, "Controls", 0, 1f).gameObject;
        comics.ComicsNarration = AudioClip.Create("comics_narration", 39f);
        comics.ComicsBack = AudioClip.Create("comics_back", 30f);
        // Back and BackMagic have no parent and are switched off at once, so they start hidden.
        comics.Back = Place("Back", null);
        comics.Back.SetActive(false);
        comics.BackMagic = Place("BackMagic", null);
        comics.BackMagic.SetActive(false);
    }

    /// <summary>
    /// A black sheet over the whole view, of the given alpha.
    /// </summary>
    private static TiledSprite Filler(string name, GameObject parent, string sortingLayer, int order, float alpha)
    {
        var filler = Place(name, parent);
        var renderer = filler.AddComponent<SpriteRenderer>();
        renderer.sortingLayerName = sortingLayer;
        renderer.sortingOrder = order;
        var tiled = filler.AddComponent<TiledSprite>();
        tiled.SpriteColor = new Color(0f, 0f, 0f, alpha);
        return tiled;
    }

    /// <summary>
    /// The rune splash and its prefabs: the rune, the hint arrows, the magic animation and the
    /// black hole whose clip ends the splash.
    /// </summary>
    private static void BuildSplash()
    {
        var splash = new GameObject("Splash").AddComponent<SplashController>();
        splash.LogoApperance = AudioClip.Create("logo_appearance", 3f);

        var rune = Engine.CreatePrefab("Rune");
        rune.AddComponent<VerticesManager>().LineMaterial = new Material { name = "RuneLine" };
        splash.RunePrefab = rune;

        var arrow = Engine.CreatePrefab("SplashArrow");
        arrow.AddComponent<Animator>();
        var arrows = arrow.AddComponent<SplashArrowScript>();
        // The three arrows are children of the prefab, each with its own SpriteRenderer, kept both
        // as object and as renderer.
        arrows.Arrow1 = Place("Arrow1", arrow);
        arrows.Arrow2 = Place("Arrow2", arrow);
        arrows.Arrow3 = Place("Arrow3", arrow);
        arrows.Arrow1_Renderer = arrows.Arrow1.AddComponent<SpriteRenderer>();
        arrows.Arrow2_Renderer = arrows.Arrow2.AddComponent<SpriteRenderer>();
        arrows.Arrow3_Renderer = arrows.Arrow3.AddComponent<SpriteRenderer>();
        splash.SplashArrowPrefab = arrow;

        var magic = Engine.CreatePrefab("Magic");
        // Resources.Load gives null when no TextAsset is at that path, and the value is assigned
        // as it comes.
        magic.AddComponent<FramesAnimation>().JSONFile = Resources.Load<TextAsset>("Splash/magic_animation");
        splash.MagicPrefab = magic;

        var blackHole = Engine.CreatePrefab("BlackHole");
        var hole = Place("Hole", blackHole);
        // The event times are spaced to the sounds set below: 1.2 − 0.2 = 1 for the 1 s falling
        // sound and 2.5 − 1.2 = 1.3 for the 1.3 s running sound, with the last event at 2.5.
        hole.AddComponent<Animator>().clips.Add(Animation("BlackHole", 2.5f,
            At(0.2f, "BlackHoleIsFalling"), At(1.2f, "BlackHoleIsRunning"), At(2.5f, "AnimationEnded")));
        // The events handler sits on Hole with the Animator, while the BlackHoleController sits on
        // the prefab root and holds Hole's child renderers.
        var events = hole.AddComponent<BalckHoleEventsHandler>();
        events.FallingSound = AudioClip.Create("blackhole_falling", 1f);
        events.RunningSound = AudioClip.Create("blackhole_running", 1.3f);
        var controller = blackHole.AddComponent<BlackHoleController>();
        controller.CircleRenderer = Place("Circle", hole).AddComponent<SpriteRenderer>();
        controller.ShadowRenderer = Place("Shadow", hole).AddComponent<SpriteRenderer>();
        splash.BlackHolePrefab = blackHole;
    }
}
