using UnityEngine;
using Vectrosity;

/// <summary>
/// A placed edge of the stroke: its own copy of the temporary line, which goes on being reused,
/// drawn between the two vertices and following them as they move.
/// </summary>
public class FinalEdgeView : MonoBehaviour
{
    private VertexView _v1;
    private VertexView _v2;
    private VectorLine _line;
    private Vector3[] _points;

    public void Init(VertexView v1, VertexView v2, VectorLine line, int sortingLayerID)
    {
        _v1 = v1;
        _v2 = v2;
        _points = new Vector3[] { v1.cachedTransform.position, v2.cachedTransform.position };

        _line = new VectorLine(name, _points, line.material, line.lineWidth, LineType.Discrete);
        // Under this object, the line goes when the placed edges are destroyed.
        _line.vectorObject.transform.parent = transform;
        _line.vectorObject.layer = line.vectorObject.layer;
        _line.sortingLayerID = sortingLayerID;
        _line.endCap = line.endCap;
        _line.Draw3D();
    }

    private void Update()
    {
        _points[0] = _v1.cachedTransform.position;
        _points[1] = _v2.cachedTransform.position;
        _line.Draw3D();
    }
}
