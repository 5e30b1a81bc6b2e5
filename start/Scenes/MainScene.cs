using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// The menu: its controller and music, the level buttons (hidden while the quit dialog is up),
    /// and the world strip that pages with them in parallax (the castle is its root layer), held
    /// still until the menu opens. Each goes when a later scene takes over.
    /// </summary>
    private static void BuildMainScene()
    {
        var menu = new GameObject("Menu");
        menu.AddComponent<MenuController>();
        menu.AddComponent<MenuSpritesDownloader>();
        menu.AddComponent<LoadingManagerChild>().DestroyMeOnHide = true;
        menu.AddComponent<DestroyerChild>();
        menu.AddComponent<LockScreenObjectToHide>();

        var controllerObject = new GameObject("Main Scene Controller");
        var controller = controllerObject.AddComponent<MainSceneController>();
        controller.MenuControllerObject = menu;
        controller.MainDark = AudioClip.Create("main_dark", 120f);
        controller.MainHappy = AudioClip.Create("main_happy", 120f);
        controllerObject.AddComponent<DestroyerChild>();

        var dynamic = new GameObject("Dynamic");
        dynamic.AddComponent<BackgroundLayer>();
        dynamic.AddComponent<GridScroll>().BlockDrag = true;
        dynamic.AddComponent<DestroyerChild>();
        StripLayer("mountains", dynamic, 0.5f, -9);
        StripLayer("castle", dynamic, 1f, -8);
    }

    /// <summary>
    /// A layer of the strip: its picture from the Background atlas, moved by the pages times its
    /// parallax factor.
    /// </summary>
    private static void StripLayer(string name, GameObject dynamic, float paralaxFactor, int order)
    {
        var layer = Place(name, dynamic);
        layer.AddComponent<SpriteRenderer>().sortingOrder = order;
        layer.AddComponent<SpriteSetter>().SpriteName = "world_" + name + ".png";
        layer.AddComponent<ScrollTarget>().ParalaxFactor = paralaxFactor;
    }
}
