using UnityEngine;

/// <summary>
/// Results of the puzzles. No statistics service runs here: each result is reported in the log,
/// and no more.
/// </summary>
public static class GraphCompletionData
{
    public static void OnLevelCompletion(int graphID, float completionTime)
    {
        Debug.Log("Graph completion: graph " + graphID + " solved in " + completionTime + " s");
    }

    public static void OnLevelFailure(int graphID)
    {
        Debug.Log("Graph completion: graph " + graphID + " failed");
    }
}
