using UnityEngine;

public static partial class SceneTable
{
    /// <summary>
    /// The publisher splash: the quality and frame rate are set, the levels file goes to the menu
    /// data, and the comics scene follows.
    /// </summary>
    private static void BuildFirstScene()
    {
        MainCamera();

        var settings = new GameObject("Settings");
        settings.AddComponent<QualitySetter>().DefaultQualityLevel = QualitySetter.QualityLevelIpad;
        settings.AddComponent<SetFramesPerSecond>();

        var splash = new GameObject("DrateLioSplash").AddComponent<DrateLioSplash>();
        splash.SceneToLoad = "ComicsScene";
        splash.LevelsData = Resources.Load<TextAsset>("levels");
    }
}
