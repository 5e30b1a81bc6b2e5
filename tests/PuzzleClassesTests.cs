using System.Collections.Generic;
using System.IO;
using System.Linq;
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
            List<int> trail = EulerGraph.RandomScenario(EulerGraph.GenerateEdges(edges));

            Assert.Equal(edges.Count + 1, trail.Count);
            var left = new List<CustomGraph.Edge>(edges);
            for (int i = 1; i < trail.Count; i++)
            {
                Assert.Equal(1, left.RemoveAll(e => e.V1 == trail[i - 1] && e.V2 == trail[i] || e.V2 == trail[i - 1] && e.V1 == trail[i]));
            }
        }
    }

    [Fact]
    public void ParserReadsAPuzzleFile()
    {
        Play.Begin();

        CustomGraph graph = CustomGraphParser.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "CharmedGraphs/graph1.json")));

        Assert.Equal(4, graph.CountOfVertices());
        Assert.Equal(new Vector2(200, 0), graph.GetPositionOfVertex(2));
        Assert.Equal(CustomGraph.Vertex.VertexTypes.Flipping, graph.GetVertex(3).Type);
        Assert.Equal(CustomGraph.Vertex.VertexTypes.Default, graph.GetVertex(4).Type);
        Assert.Equal("{ 1 <-> 2 } { 2 <-> 3 } { 3 <-> 1 } { 3 <-> 4 }", string.Join(" ", graph.GetEdges()));
        Assert.Equal(new Vector2(0, 0.5f), graph.config.GetCustomPosition());
    }

    [Fact]
    public void StrokeInNumberOrderSolvesThePuzzle()
    {
        CharmedGraphView view = LoadPuzzle();
        List<int> trail = Trail(view);
        int stray = new[] { 1, 2, 3, 4 }.First(id => id != trail[0] && id != trail[1]);

        Touch(trail[0]);
        Assert.Equal(GraphView.States.UserDrawing, view.GetState());
        Touch(stray);
        Assert.Empty(Object.FindObjectsOfType<FinalEdgeView>());
        foreach (int id in trail.Skip(1))
        {
            Touch(id);
        }
        Assert.Equal(GraphView.States.FoldingAnimation, view.GetState());
        Engine.Fingers.Clear();
        Engine.Run(3f);

        Assert.Equal(GraphView.States.Complete, view.GetState());
        Assert.True(view.GetComponent<GameflowController>().IsCompleted);
        Assert.StartsWith("solved", view.GetComponent<GraphAnalyticsData>().LevelState());
    }

    [Fact]
    public void StrokeLiftedEarlyResetsTheVertices()
    {
        CharmedGraphView view = LoadPuzzle();
        List<int> trail = Trail(view);

        Touch(trail[0]);
        Touch(trail[1]);
        Assert.Contains(Object.FindObjectsOfType<VertexView>(), v => v.state != VertexView.States.Open);
        Engine.Fingers.Clear();
        Engine.Run(0.1f);

        Assert.Equal(GraphView.States.Default, view.GetState());
        Assert.All(Object.FindObjectsOfType<VertexView>(), v => Assert.Equal(VertexView.States.Open, v.state));
        Assert.Empty(Object.FindObjectsOfType<FinalEdgeView>());
        Assert.Contains("failures: 1", view.GetComponent<GraphAnalyticsData>().LevelState());
    }

    // The game scene's puzzle object, loading level 1 as GameController does.
    private static CharmedGraphView LoadPuzzle()
    {
        Play.Begin();
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;
        camera.transform.position = new Vector3(0, 0, -10);
        new GameObject("EasyTouch").AddComponent<EasyTouch>();
        Sprite dot = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100);

        var puzzle = new GameObject("Graph");
        var view = puzzle.AddComponent<CharmedGraphView>();
        view.TaskAppearing = AudioClip.Create("task", 1);
        view.GraphMatching = AudioClip.Create("matching", 1);
        view.DefaultVertexPrefab = Engine.CreatePrefab("default vertex");
        view.DefaultVertexPrefab.AddComponent<DefaultVertexView>().openSprite = dot;
        view.FlippingVertexPrefab = Engine.CreatePrefab("flipping vertex");
        var flipping = view.FlippingVertexPrefab.AddComponent<FlippingVertexView>();
        flipping.openSprite = dot;
        flipping.flipSprite = dot;
        puzzle.AddComponent<GraphAnalyticsData>();
        var flow = puzzle.AddComponent<GameflowController>();
        flow.UseRemoteController = true;
        Engine.Step();

        flow.LoadLevel(GraphPermutation.GraphID(LevelGraphMap.GraphsForLevel(1)[0]));
        Engine.Run(0.1f);
        return view;
    }

    // The vertex numbers are not drawn, so the order is read from the view.
    private static List<int> Trail(CharmedGraphView view)
    {
        return (List<int>)typeof(CharmedGraphView).GetField("_scenario", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
    }

    private static void Touch(int vertexID)
    {
        Vector2 screen = Camera.main.WorldToScreenPoint(GameObject.Find("vertex " + vertexID).transform.position);
        if (Engine.Fingers.Count == 0)
        {
            Engine.Fingers.Add(screen);
        }
        else
        {
            Engine.Fingers[0] = screen;
        }
        Engine.Run(0.05f);
    }
}
