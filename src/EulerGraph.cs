using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random Euler trails: walks through a graph that use every edge exactly once.
/// </summary>
public static class EulerGraph
{
    /// <summary>
    /// The edges as a new list in random order. RandomScenario takes edges in list order, so the
    /// order picks which trail it walks.
    /// </summary>
    public static List<CustomGraph.Edge> GenerateEdges(List<CustomGraph.Edge> edges)
    {
        List<CustomGraph.Edge> shuffled = new List<CustomGraph.Edge>(edges);
        for (int i = shuffled.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            CustomGraph.Edge e = shuffled[i];
            shuffled[i] = shuffled[j];
            shuffled[j] = e;
        }
        return shuffled;
    }

    /// <summary>
    /// The vertex IDs of a trail through every edge once, one more than the edges (Hierholzer's
    /// algorithm). It starts at a random vertex of odd degree, or at a random vertex when every
    /// degree is even. A graph that has no such trail gives a shorter walk.
    /// </summary>
    public static List<int> RandomScenario(List<CustomGraph.Edge> edges)
    {
        Dictionary<int, int> degrees = new Dictionary<int, int>();
        foreach (CustomGraph.Edge e in edges)
        {
            degrees[e.V1] = (degrees.ContainsKey(e.V1) ? degrees[e.V1] : 0) + 1;
            degrees[e.V2] = (degrees.ContainsKey(e.V2) ? degrees[e.V2] : 0) + 1;
        }

        List<int> starts = new List<int>();
        foreach (KeyValuePair<int, int> d in degrees)
        {
            if (d.Value % 2 == 1)
            {
                starts.Add(d.Key);
            }
        }
        if (starts.Count == 0)
        {
            starts.AddRange(degrees.Keys);
        }

        List<CustomGraph.Edge> unused = new List<CustomGraph.Edge>(edges);
        Stack<int> walk = new Stack<int>();
        walk.Push(starts[Random.Range(0, starts.Count)]);

        List<int> trail = new List<int>();
        while (walk.Count > 0)
        {
            int v = walk.Peek();
            CustomGraph.Edge next = unused.Find(e => e.V1 == v || e.V2 == v);
            if (next == null)
            {
                trail.Add(walk.Pop());
            }
            else
            {
                unused.Remove(next);
                walk.Push(next.V1 == v ? next.V2 : next.V1);
            }
        }
        trail.Reverse();
        return trail;
    }
}
