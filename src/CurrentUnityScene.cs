/// <summary>
/// The name of the scene on screen, and of the one being loaded, kept across scenes.
/// </summary>
public class CurrentUnityScene : Singleton<CurrentUnityScene>
{
    public string SceneName;
    public string TransitionToScene;
}
