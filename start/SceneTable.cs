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
        // The player settings: an iPad held upright.
        Engine.SetScreen(768, 1024);
        Engine.Scenes[FirstScene] = BuildFirstScene;
        Engine.Scenes["ComicsScene"] = BuildBaseScene;
        Engine.Scenes["MainScene"] = BuildMainScene;
        Engine.Scenes["GameScene"] = BuildGameScene;
        Engine.Scenes["AboutScene"] = BuildAboutScene;
        Engine.Scenes["GalleryScene"] = BuildGalleryScene;
        Engine.Scenes["MonsterShow"] = BuildMonsterShow;
        Engine.Scenes[GameflowTool] = BuildGameflowTool;
        Engine.Scenes[MonstersViewer] = BuildMonstersViewer;
    }

    private static Camera MainCamera()
    {
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = 5.12f;
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    /// <summary>
    /// An object under parent (at the root when parent is null), at local x, y.
    /// </summary>
    private static GameObject Place(string name, GameObject parent, float x = 0f, float y = 0f)
    {
        var gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.parent = parent.transform;
        }
        gameObject.transform.localPosition = new Vector3(x, y, 0f);
        return gameObject;
    }

    /// <summary>
    /// A clip asset: its length and the messages it sends on the way.
    /// </summary>
    private static AnimationClip Animation(string name, float length, params AnimationEvent[] events)
    {
        var clip = new AnimationClip { name = name, length = length };
        clip.events.AddRange(events);
        return clip;
    }

    private static AnimationEvent At(float time, string functionName)
    {
        return new AnimationEvent { time = time, functionName = functionName };
    }
}
