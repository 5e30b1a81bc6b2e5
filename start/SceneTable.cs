using UnityEngine;

/// <summary>
/// The scenes of the game, as the engine would load them: for each scene name the code loads,
/// the objects that scene holds.
/// </summary>
public static partial class SceneTable
{
    public const string FirstScene = "DrateLioSplash";

    public static void Fill()
    {
        Engine.Scenes[FirstScene] = BuildFirstScene;
    }

    private static void BuildFirstScene()
    {
        MainCamera();
    }

    private static Camera MainCamera()
    {
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }
}
