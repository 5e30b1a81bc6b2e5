using System.Collections.Generic;
using UnityEngine;

public class CharmedGraphView : GraphView
{
    public Font NumbersFont;
    public GameObject DefaultVertexPrefab;
    public GameObject FlippingVertexPrefab;

    private Transform _numbersParent;
    private Dictionary<int, TextMesh> _numbers = new Dictionary<int, TextMesh>();

    private int _scenarioIndex = 0;
    private int _scenarioTotalSteps;
    private Dictionary<int, List<int>> _vertexNumbers = new Dictionary<int, List<int>>();
    private List<int> _scenario;

    /// <summary>
    /// Builds, for each vertex, the 1-based step numbers at which a random scenario visits it. A
    /// vertex visited at steps 1 and 4 gets [1, 4]. Every scenario entry must be a key of
    /// _vertices.
    /// </summary>
    protected void GenerateVertexNumbers()
    {
        List<int> scenario = EulerGraph.RandomScenario(EulerGraph.GenerateEdges(_graph.GetEdges()));
        _scenario = scenario;

        _vertexNumbers = new Dictionary<int, List<int>>();
        foreach (int i in _vertices.Keys)
        {
            _vertexNumbers.Add(i, new List<int>());
        }

        _scenarioTotalSteps = scenario.Count;
        for (int i = 0; i < _scenarioTotalSteps; i++)
        {
            _vertexNumbers[scenario[i]].Add(i + 1);
        }
    }

    protected override void CreateAllObjects()
    {
        base.CreateAllObjects();

        GameObject numberParentObject = new GameObject("Numbers");
        _numbersParent = numberParentObject.transform;
        _numbersParent.parent = _transform;
        _numbersParent.position = Vector3.zero;
    }

    protected override void CreateGraph()
    {
        base.CreateGraph();
        // Progress starts at 1 and the task counts as done when it reaches the scenario length;
        // each placed line adds one.
        _scenarioIndex = 1;
        GenerateVertexNumbers();
        ShowStartingNumbers();
    }

    public override void DestroyCurrentGraph()
    {
        base.DestroyCurrentGraph();
        if (_numbersParent != null)
        {
            Destroy(_numbersParent.gameObject);
            _vertexNumbers.Clear();
            _numbers.Clear();
        }
    }

    /// <summary>
    /// A Flipping vertex is made from FlippingVertexPrefab and any other from DefaultVertexPrefab.
    /// </summary>
    protected override VertexView CreateVertex(CustomGraph.Vertex v)
    {
        GameObject prefab = v.Type == CustomGraph.Vertex.VertexTypes.Flipping ? FlippingVertexPrefab : DefaultVertexPrefab;
        GameObject vertexObj = (GameObject)Instantiate(prefab);
        vertexObj.name = "vertex " + v.ID;
        vertexObj.transform.parent = _verticesTransform;
        vertexObj.transform.position = MathHelpers.V2ToV3(v.Position, 0);

        VertexView view = vertexObj.GetComponent<VertexView>();
        view.Init(v, vertexSortingLayerID);
        _vertices.Add(v.ID, view);
        return view;
    }

    /// <summary>
    /// A stroke starts at the scenario's first vertex and goes on to its vertices in order.
    /// </summary>
    protected override bool IsStartingVertex(VertexView v)
    {
        return v.VertexInfo.ID == _scenario[0];
    }

    protected override bool IsNextVertex(VertexView v)
    {
        return v.VertexInfo.ID == _scenario[_scenarioIndex];
    }

    /// <summary>
    /// For the first vertex of a touch, this consumes its next step number and shows it on the
    /// vertex. Otherwise it only checks that numbers remain.
    /// </summary>
    protected override bool IsVertexStillUsed(int vertexID, bool isFirst)
    {
        if (isFirst && _vertexNumbers[vertexID].Count > 0)
        {
            ShowNumber(vertexID);
            _vertexNumbers[vertexID].RemoveAt(0);
            return true;
        }

        if (!isFirst && _vertexNumbers[vertexID].Count > 0)
        {
            return true;
        }

        return false;
    }

    protected override bool IsTaskFulfilled()
    {
        return _scenarioIndex == _scenarioTotalSteps;
    }

    protected override void OnPlacingLine(VertexView v1, VertexView v2)
    {
        _scenarioIndex++;
        v2.OnMatch(_scenarioIndex == _scenarioTotalSteps);
    }

    /// <summary>
    /// Ending a touch discards progress and draws a fresh random scenario.
    /// </summary>
    protected override void OnTouchStateEnd()
    {
        GenerateVertexNumbers();
        _scenarioIndex = 1;
        ShowStartingNumbers();
    }

    /// <summary>
    /// Shows the first pending step number of every vertex, then drops it.
    /// </summary>
    protected void ShowStartingNumbers()
    {
        foreach (int i in _vertexNumbers.Keys)
        {
            ShowNumber(i);
            _vertexNumbers[i].RemoveAt(0);
        }
    }

    /// <summary>
    /// Writes the vertex's next step number in its text under the Numbers container, made at the
    /// vertex the first time.
    /// </summary>
    private void ShowNumber(int vertexID)
    {
        TextMesh number;
        if (!_numbers.TryGetValue(vertexID, out number))
        {
            GameObject numberObject = new GameObject("number " + vertexID);
            numberObject.transform.parent = _numbersParent;
            numberObject.transform.position = _vertices[vertexID].cachedTransform.position;
            number = numberObject.AddComponent<TextMesh>();
            number.font = NumbersFont;
            _numbers.Add(vertexID, number);
        }
        number.text = _vertexNumbers[vertexID][0].ToString();
    }

}
