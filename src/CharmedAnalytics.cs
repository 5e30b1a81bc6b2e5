using UnityEngine;

/// <summary>
/// The game's analytics events. No analytics service runs here: each call reports its event in
/// the log, and no more.
/// </summary>
public class CharmedAnalytics : Singleton<CharmedAnalytics>
{
    public void RepaintWorld()
    {
        Report("RepaintWorld");
    }

    public void ProgressReset()
    {
        Report("ProgressReset");
    }

    public void ComicsExitAt(float watchedFraction)
    {
        Report("ComicsExitAt " + watchedFraction);
    }

    public void EnteredScene(string sceneName)
    {
        Report("EnteredScene " + sceneName);
    }

    public void OpenLink(string url)
    {
        Report("OpenLink " + url);
    }

    public void MonsterPressed(int monsterType)
    {
        Report("MonsterPressed " + monsterType);
    }

    public void LockScreenSuccess()
    {
        Report("LockScreenSuccess");
    }

    public void LockScreenFail()
    {
        Report("LockScreenFail");
    }

    public void OpenFullSizeMonsterPreview(int monsterIndex)
    {
        Report("OpenFullSizeMonsterPreview " + monsterIndex);
    }

    private void Report(string analyticsEvent)
    {
        Debug.Log("Analytics: " + analyticsEvent);
    }
}
