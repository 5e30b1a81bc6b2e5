using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// The menu: its controller and music, the level buttons, and the world layer that pages with
    /// them, held still until the menu opens. Each goes when a later scene takes over.
    /// </summary>
    private static void BuildMainScene()
    {
        var menu = new GameObject("Menu");
        menu.AddComponent<MenuController>();
        menu.AddComponent<MenuSpritesDownloader>();
        menu.AddComponent<LoadingManagerChild>().DestroyMeOnHide = true;
        menu.AddComponent<DestroyerChild>();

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
        Place("castle", dynamic).AddComponent<ScrollTarget>();
    }
}
