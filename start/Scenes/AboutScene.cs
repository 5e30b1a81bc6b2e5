using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// The About screen: the controls camera its buttons are hit through, the controller with its
    /// music, the More Games and publisher buttons, the texts the drop-down moves aside, and the
    /// progress reset that a finger lifted at the bottom of the screen sets off.
    /// </summary>
    private static void BuildAboutScene()
    {
        var controlsCamera = new GameObject("[Camera] Controlls");
        controlsCamera.AddComponent<DestroyerChild>();
        var camera = controlsCamera.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5.12f;
        controlsCamera.transform.position = new Vector3(0, 0, -10);

        var about = Place("AboutController", null);
        about.AddComponent<DestroyerChild>();
        var controller = about.AddComponent<AboutController>();
        about.AddComponent<AboutSpritesDownloader>();
        about.AddComponent<MenuDataCleaner>();
        controller.AboutBackSound = AudioClip.Create("about_back", 90f);
        controller.AboutBackSoundHappy = AudioClip.Create("about_back_happy", 90f);
        controller.MoreGamesSound = AudioClip.Create("more_games", 1f);
        controller.ButtonClickSound = AudioClip.Create("button_click", 0.3f);
        controller.ButtonMoreGames = AboutButton("ButtonMoreGames", about, 0f, -4f);
        controller.Solmerex = AboutButton("Solmerex", about, 0f, 3f);
        controller.WaterForButton = Place("WaterForButton", about, 0f, -7.5f);
        controller.CreditsTitle = Place("CreditsTitle", about, 0f, -0.5f);
        controller.CreditsText = Place("CreditsText", about, 0f, -1.5f);
        controller.Title = Place("Title", about, 0f, 4f);
    }

    private static GameObject AboutButton(string name, GameObject about, float x, float y)
    {
        var button = Place(name, about, x, y);
        button.AddComponent<SpriteRenderer>();
        button.AddComponent<Button>();
        return button;
    }
}
