/*
 * Tests the Euler trail generator, the puzzle file parser, the turning of a level layout and the
 * spiral animation of removed dots. The trail test checks 20 fresh scenarios, each edge by edge.
 * The layout test writes the private field _jsonData by reflection, so renaming that field breaks
 * it. The animation tests drive time with Engine.Run and Engine.Step and read
 * GameVertex.CurrentPosition between them.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PuzzleClassesTests
{
    [Fact]
    public void RandomScenarioUsesEveryEdgeOnce()
    {
        Play.Begin();
        // A house: a square with a roof, whose two lower corners have odd degree.
        var edges = new List<CustomGraph.Edge>
        {
            new CustomGraph.Edge(1, 2), new CustomGraph.Edge(2, 3), new CustomGraph.Edge(3, 4),
            new CustomGraph.Edge(4, 1), new CustomGraph.Edge(4, 5), new CustomGraph.Edge(5, 3),
        };

        for (int run = 0; run < 20; run++)
        {
            // The result is read as a sequence of vertex IDs that walks the edges.
            List<int> trail = EulerGraph.RandomScenario(EulerGraph.GenerateEdges(edges));

            // A trail that uses each of six edges once visits seven vertices.
            Assert.Equal(edges.Count + 1, trail.Count);
            var left = new List<CustomGraph.Edge>(edges);
            for (int i = 1; i < trail.Count; i++)
            {
                // Each step must match exactly one unused edge, in either direction, and that edge
                // is then struck out, so a repeated or made-up edge fails. && binds tighter than
                // ||, so the two directions are separate alternatives. For example, 3, 2, 1, 4, 3,
                // 5, 4 passes.
                Assert.Equal(1, left.RemoveAll(e => e.V1 == trail[i - 1] && e.V2 == trail[i] || e.V2 == trail[i - 1] && e.V1 == trail[i]));
            }
        }
    }

    [Fact]
    public void ParserReadsAPuzzleFile()
    {
        Play.Begin();

        // Reads graph1.json from the streaming assets folder. The asserts fix its content: four
        // vertices, vertex 2 at (200, 0), vertex 3 flipping, vertex 4 default, and four undirected
        // edges.
        CustomGraph graph = CustomGraphParser.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "CharmedGraphs/graph1.json")));

        Assert.Equal(4, graph.CountOfVertices());
        Assert.Equal(new Vector2(200, 0), graph.GetPositionOfVertex(2));
        Assert.Equal(CustomGraph.Vertex.VertexTypes.Flipping, graph.GetVertex(3).Type);
        Assert.Equal(CustomGraph.Vertex.VertexTypes.Default, graph.GetVertex(4).Type);
        // Edges print as { a <-> b }, joined by single spaces, in the order GetEdges gives them.
        Assert.Equal("{ 1 <-> 2 } { 2 <-> 3 } { 3 <-> 1 } { 3 <-> 4 }", string.Join(" ", graph.GetEdges()));
        // The custom position must be exactly (0, 0.5), since Assert.Equal uses Equals and not the
        // tolerant ==.
        Assert.Equal(new Vector2(0, 0.5f), graph.config.GetCustomPosition());
    }

    [Fact]
    public void LevelParserTurnsTheLayoutAboutItsCentre()
    {
        Play.Begin();
        var parser = new GameObject("Parser").AddComponent<GameLevelsParser>();
        // The three vertices (2,1), (6,1) and (6,4) form a right triangle with sides 4, 3 and 5.
        // The test depends on the field's name and on its type accepting a JSONObject.
        typeof(GameLevelsParser).GetField("_jsonData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(parser,
            new JSONObject("{\"vertices\": {\"1\": {\"x\": 2, \"y\": 1}, \"2\": {\"x\": 6, \"y\": 1}, \"3\": {\"x\": 6, \"y\": 4}}}"));

        // The asserts take the entries in ID order 1, 2, 3, because each side length belongs to
        // one pair only.
        List<VertexInfo> turned = parser.LevelVertices;

        // A turn keeps the distances between the vertices: 4, 3 and 5 before quality scaling.
        float unit = QualitySetter.ApplyQuality(new Vector2(1, 0)).x;
        // The sides are (2,1) to (6,1) = 4, (6,1) to (6,4) = 3 and (2,1) to (6,4) = 5, each
        // matched to 2 decimals.
        Assert.Equal(4 * unit, Vector2.Distance(turned[0].position, turned[1].position), 2);
        Assert.Equal(3 * unit, Vector2.Distance(turned[1].position, turned[2].position), 2);
        Assert.Equal(5 * unit, Vector2.Distance(turned[0].position, turned[2].position), 2);
    }

    [Fact]
    public void RemovingDotsSpiralToTheirEndThroughAPauseAndAnotherDotsStop()
    {
        Play.FromStart();
        Transform rune = new GameObject("Rune").transform;
        var paused = new GameVertex(new VertexInfo { ID = 1, position = new Vector2(0, 3) }, rune, Vector3.one);
        // Two dots, 3 above and 3 below the origin, both spiral to the origin; only the first has
        // a completion handler.
        var stopped = new GameVertex(new VertexInfo { ID = 2, position = new Vector2(0, -3) }, rune, Vector3.one);
        int removed = 0;
        paused.Event_DotRemovingAnimationComplete += (s, e) => removed++;
        paused.RunDotRemovingAnimation(Vector3.zero);
        stopped.RunDotRemovingAnimation(Vector3.zero);

        Engine.Run(0.3f);
        paused.PauseVertex();
        // The spot noted at the pause is compared after the resume and one step; moving 0.2 or
        // more means the dot kept going while paused.
        Vector3 at = paused.CurrentPosition;
        Engine.Run(0.3f);
        paused.ResumeVertex();
        // The other dot is stopped at the same moment as the resume, and the count below shows
        // that this does not cut the paused dot's animation short.
        stopped.StopAllAnimations();
        Engine.Step();
        Assert.True(Vector3.Distance(at, paused.CurrentPosition) < 0.2f);

        Engine.Run(5f);
        // Five more seconds are expected to finish the spiral, and the handler must have run
        // exactly once.
        Assert.Equal(1, removed);
    }

    [Fact]
    public void RemovingDotSpiralsFromWhereItStandsAroundTheCentre()
    {
        Play.FromStart();
        var dot = new GameVertex(new VertexInfo { ID = 1, position = new Vector2(0, -0.5f) }, new GameObject("Rune").transform, Vector3.one);
        var centre = new Vector3(0, -2, 0);
        dot.RunDotRemovingAnimation(centre);

        // Its first steps go round the centre at about its distance of 1.5, not across it.
        for (int frame = 0; frame < 12; frame++)
        {
            Engine.Step();
            // The dot starts 1.5 from the centre, so cutting inwards by more than 0.1 during any
            // of the first 12 frames fails.
            Assert.True(Vector3.Distance(dot.CurrentPosition, centre) > 1.4f);
        }
    }
}
