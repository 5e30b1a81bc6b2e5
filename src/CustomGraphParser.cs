using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads a puzzle file. Vertices are keyed by ID, at x, y (y down, any unit); type (Default,
/// Flipping, Teleporting) and the bounded vertex of a teleport are optional. Edges are ID pairs.
/// Config and each of its keys are optional; each key goes to the CustomGraph.Config setter of
/// the same meaning:
/// { "vertices": { "1": {"x": 0, "y": 0}, "2": {"x": 100, "y": 0, "type": "flipping"},
///                 "3": {"x": 50, "y": 80, "type": "teleporting", "bounded": 1} },
///   "edges": [ [1, 2], [2, 3], [3, 1] ],
///   "config": { "center": "circle", "centerPoints": [1, 2, 3], "customCenter": {"x": 50, "y": 40},
///               "size": "medium", "customSize": {"x": 0.5, "y": 0.4}, "position": {"x": 0, "y": 0.4} } }
/// </summary>
public static class CustomGraphParser
{
    public static CustomGraph Parse(string json)
    {
        JSONObject file = new JSONObject(json);
        CustomGraph graph = new CustomGraph();

        // Vertices go in before the edges, which must refer to them.
        JSONObject vertices = file["vertices"];
        for (int i = 0; i < vertices.keys.Count; i++)
        {
            JSONObject v = vertices.list[i];
            graph.AddVertex(new CustomGraph.Vertex(
                int.Parse(vertices.keys[i]),
                ReadVector(v),
                v.HasField("type") ? ReadEnum<CustomGraph.Vertex.VertexTypes>(v["type"]) : CustomGraph.Vertex.VertexTypes.Default,
                v.HasField("bounded") ? (int)v["bounded"].n : 0));
        }

        foreach (JSONObject e in file["edges"].list)
        {
            graph.AddEdge(new CustomGraph.Edge((int)e.list[0].n, (int)e.list[1].n));
        }

        if (file.HasField("config"))
        {
            ReadConfig(file["config"], graph.config);
        }
        return graph;
    }

    private static void ReadConfig(JSONObject c, CustomGraph.Config config)
    {
        if (c.HasField("center"))
        {
            List<int> centerPoints = new List<int>();
            if (c.HasField("centerPoints"))
            {
                c["centerPoints"].list.ForEach(p => centerPoints.Add((int)p.n));
            }
            config.SetCenterFunction(ReadEnum<CustomGraph.Config.CenterFunction>(c["center"]), centerPoints);
        }
        if (c.HasField("customCenter"))
        {
            config.SetCustomCenter(ReadVector(c["customCenter"]));
        }
        if (c.HasField("size"))
        {
            config.SetPresetSize(ReadEnum<CustomGraph.Config.PresetSizes>(c["size"]));
        }
        if (c.HasField("customSize"))
        {
            config.SetCustomSize(ReadVector(c["customSize"]));
        }
        if (c.HasField("position"))
        {
            config.SetCustomPosition(ReadVector(c["position"]));
        }
    }

    private static Vector2 ReadVector(JSONObject o)
    {
        return new Vector2(o["x"].n, o["y"].n);
    }

    private static T ReadEnum<T>(JSONObject o)
    {
        return (T)Enum.Parse(typeof(T), o.str, true);
    }
}
