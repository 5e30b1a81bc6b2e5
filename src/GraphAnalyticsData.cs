using UnityEngine;

/// <summary>
/// Play-test analytics of the puzzle being played. No analytics service runs here: each call
/// reports its event in the log, and LevelState sums up what was recorded for the level.
/// </summary>
public class GraphAnalyticsData : MonoBehaviour
{
    private int _level;
    private int _failures;
    private bool _isSolved;

    public void SetLevel(int levelNumber)
    {
        _level = levelNumber;
        _failures = 0;
        _isSolved = false;
        Report("SetLevel");
    }

    public void MarkGraphInteractionBegin(float secondsBeforeFirstStroke)
    {
        Report("InteractionBegin after " + secondsBeforeFirstStroke + " s");
    }

    public void MarkFailure(float seconds, float fractionReached)
    {
        _failures++;
        Report("Failure after " + seconds + " s at " + fractionReached);
    }

    public void MarkSuccess(float seconds)
    {
        _isSolved = true;
        Report("Success after " + seconds + " s");
    }

    public void MarkDifficulty(string difficulty)
    {
        Report("Difficulty " + difficulty);
    }

    public void MarkLike(string like)
    {
        Report("Like " + like);
    }

    public string LevelState()
    {
        return (_isSolved ? "solved" : "unsolved") + ", failures: " + _failures;
    }

    private void Report(string analyticsEvent)
    {
        Debug.Log("Graph analytics: graph " + _level + " " + analyticsEvent);
    }
}
