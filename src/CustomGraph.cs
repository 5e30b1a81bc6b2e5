/*
 * Stores a graph as vertices keyed by their ID and a list of edges that refer to those IDs, and
 * reshapes its layout by rewriting each vertex's Position in place. GraphCenter picks a centre as
 * the Config says: the bounding box, a circle through three vertices, or a fixed point.
 * MoveGraphTo, PlaceInSize, SetScale and the Scale setter all measure from that centre. Vertices
 * should be added before edges, as AddEdge drops any edge whose endpoint is not yet stored.
 * GetVertices and GetEdges hand out new lists holding the same Vertex and Edge objects, so changes
 * to those objects reach the graph.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

public class CustomGraph
{
    // Editor information
    public int graphID;

    // Runtime fields
    private Vector2 _scale;
    /// <summary>
    /// Last angle passed to RotateAround; each call overwrites it rather than adding to it.
    /// </summary>
    private float ksi = 0;

    /// <summary>
    /// Defaults to the bounding-box centre over all vertices.
    /// </summary>
    public Config config = new Config(Config.CenterFunction.Rectangle);

    // Main fields
    private readonly Dictionary<int, Vertex> _vertices = new Dictionary<int, Vertex>();
    private readonly List<Edge> _edges = new List<Edge>();

    /// <summary>
    /// Dictionary.Add throws on a duplicate ID, whereas AddVertexSafe logs the clash and keeps the
    /// vertex already stored.
    /// </summary>
    public void AddVertex(Vertex v)
    {
        _vertices.Add(v.ID, v);
    }

    public void AddVertexSafe(Vertex v)
    {
        if (IsVertexUnique(v))
        {
            _vertices.Add(v.ID, v);
        }
        else
        {
            Debug.LogError("" + typeof(CustomGraph).Name + " already contains vertex with id " + v.ID + "\n" + this);
        }
    }

    public Vertex GetVertex(int id)
    {
        return _vertices[id];
    }

    public Vector2 GetPositionOfVertex(int id)
    {
        return GetVertex(id).Position;
    }

    /// <summary>
    /// Order follows the dictionary's enumeration, and the parameterless Circle centre takes its
    /// three points from the front of this list.
    /// </summary>
    public List<Vertex> GetVertices()
    {
        List<Vertex> vertices = new List<Vertex>();
        foreach (int id in _vertices.Keys)
        {
            vertices.Add(_vertices[id]);
        }
        return vertices;
    }

    /// <summary>
    /// Vertices come back in the order of ids; an ID not in the graph throws, as GetVertex indexes
    /// the dictionary directly.
    /// </summary>
    public List<Vertex> GetVertices(List<int> ids)
    {
        List<Vertex> vertices = new List<Vertex>();
        foreach (int id in ids)
        {
            vertices.Add(GetVertex(id));
        }

        return vertices;
    }

    public int CountOfVertices()
    {
        return _vertices.Count;
    }

    /// <summary>
    /// An edge is kept only if both endpoints are already stored; otherwise the missing endpoint is
    /// logged and the edge is dropped. Duplicate edges are not checked.
    /// </summary>
    public void AddEdge(Edge e)
    {
        if (ContainsVertex(e.V1))
        {
            if (ContainsVertex(e.V2))
            {
                _edges.Add(e);
            }
            else
            {
                Debug.LogError("" + typeof(CustomGraph).Name + " doesn't contain vertex with id " + e.V2 + "\n" + this);
            }
        }
        else
        {
            Debug.LogError("" + typeof(CustomGraph).Name + " doesn't contain vertex with id " + e.V1 + "\n" + this);
        }
    }

    public List<Edge> GetEdges()
    {
        List<Edge> edges = new List<Edge>();
        foreach (Edge edge in _edges)
        {
            edges.Add(edge);
        }
        return edges;
    }

    public int CountOfEdges()
    {
        return _edges.Count;
    }

    private bool IsVertexUnique(Vertex v)
    {
        return IsVertexUnique(v.ID);
    }

    /// <summary>
    /// Scans the keys one by one, giving the same answer as !ContainsVertex(id).
    /// </summary>
    private bool IsVertexUnique(int id)
    {
        foreach (int vID in _vertices.Keys)
        {
            if (vID == id)
                return false;
        }
        return true;
    }

    private bool ContainsVertex(int id)
    {
        return _vertices.ContainsKey(id);
    }

    /// <summary>
    /// Vertices, a blank line, the edges, then the config, one per line.
    /// </summary>
    public override String ToString()
    {
        string s = string.Empty;

        foreach (Vertex vertex in _vertices.Values)
        {
            s += vertex + "\n";
        }
        s += "\n";

        foreach (Edge e in _edges)
        {
            s += e + "\n";
        }

        s += "\n" + config + "\n";

        return s;
    }

    /// <summary>
    /// Packs the bounding box as (xmin, ymin, xmax, ymax) into x, y, z and w. For vertices at (0,
    /// 0), (4, 2) and (1, 3) the result is (0, 0, 4, 3). An empty list keeps the starting values:
    /// mins at float.MaxValue and maxes at float.MinValue.
    /// </summary>
    public Vector4 ExtremumValues(List<Vertex> vertices)
    {
        float xmin = float.MaxValue;
        float xmax = float.MinValue;
        float ymin = float.MaxValue;
        float ymax = float.MinValue;

        foreach (Vertex v in vertices)
        {
            float x = v.Position.x;
            float y = v.Position.y;
            if (xmin > x)
                xmin = x;
            if (xmax < x)
                xmax = x;
            if (ymin > y)
                ymin = y;
            if (ymax < y)
                ymax = y;
        }

        return new Vector4(xmin, ymin, xmax, ymax);
    }

    public Vector4 ExtremumValues()
    {
        return ExtremumValues(_vertices.Values.ToList());
    }

    /// <summary>
    /// Rectangle uses the middle of the bounding box. Circle uses the circle through three
    /// vertices: either the first three in dictionary order or the first three of centerPoints, so
    /// it needs at least three of them. None returns customCenter. The last return is reached only
    /// for a value outside the enum.
    /// </summary>
    public Vector2 GraphCenter()
    {
        switch (config.centerFunction)
        {
            case Config.CenterFunction.Rectangle:
                if (!config.ContainsCenterPoints())
                {
                    return CenterOfValues(ExtremumValues());
                }
                else
                {
                    return CenterOfValues(ExtremumValues(GetVertices(config.centerPoints)));
                }
            case Config.CenterFunction.Circle:
                if (!config.ContainsCenterPoints())
                {
                    return CenterOfCircle();
                }
                else
                {
                    List<Vertex> points = GetVertices(config.centerPoints);
                    return CenterOfCircle(points[0], points[1], points[2]);
                }
            case Config.CenterFunction.None:
                return config.customCenter;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Equal distances from the centre to v1 and v2, and to v2 and v3, give two linear equations,
    /// a*xc + c*yc = e and b*xc + d*yc = f. These are solved by Cramer's rule, with divider as the
    /// determinant. For (0, 0), (2, 0), (0, 2): a = 4, b = -4, c = 0, d = 4, e = 4, f = 0, divider
    /// = 16, so the centre is (1, 1).
    /// </summary>
    private Vector2 CenterOfCircle(Vertex v1, Vertex v2, Vertex v3)
    {
        var x1 = v1.Position.x;
        var x2 = v2.Position.x;
        var x3 = v3.Position.x;

        var y1 = v1.Position.y;
        var y2 = v2.Position.y;
        var y3 = v3.Position.y;

        var a = 2 * (x2 - x1);
        var b = 2 * (x3 - x2);
        var c = 2 * (y2 - y1);
        var d = 2 * (y3 - y2);
        var e = x2 * x2 - x1 * x1 + y2 * y2 - y1 * y1;
        var f = x3 * x3 - x2 * x2 + y3 * y3 - y2 * y2;
        var divider = (a * d - b * c);
        var xc = (e * d - f * c) / divider;
        var yc = (a * f - b * e) / divider;
        return new Vector2(xc, yc);
    }

    private Vector2 CenterOfCircle()
    {
        List<Vertex> points = GetVertices();
        Vertex v1 = points[0];
        Vertex v2 = points[1];
        Vertex v3 = points[2];

        return CenterOfCircle(v1, v2, v3);
    }

    /// <summary>
    /// Midpoint of the box from ExtremumValues: (0, 0, 4, 3) gives (2, 1.5).
    /// </summary>
    private Vector2 CenterOfValues(Vector4 values)
    {
        return new Vector2((values.x + values.z)/2, (values.y + values.w)/2);
    }

    /// <summary>
    /// Adds center minus the current GraphCenter to every vertex; with a centre of (2, 1.5) and a
    /// target of (0, 0), each vertex moves by (-2, -1.5).
    /// </summary>
    public void MoveGraphTo(Vector2 center)
    {
        Vector2 d = center - GraphCenter();
        foreach (int vID in _vertices.Keys)
        {
            _vertices[vID].Position += d;
        }
    }

    public void PlaceInSize(Vector2 size, bool leaveRatio = true)
    {
        PlaceInSize(size.x, size.y, leaveRatio);
    }

    /// <summary>
    /// Each factor is the target size over the bounding-box size on that axis. With leaveRatio set
    /// and factors differing by more than 0.0001, the smaller factor is used for both. A 4 by 2 box
    /// fitted into 2 by 2 gives sx 0.5 and sy 1, and both become 0.5. GraphCenter is taken before
    /// any vertex moves.
    /// </summary>
    public void PlaceInSize(float wMax, float hMax, bool leaveRatio = true)
    {
        Vector4 ext = ExtremumValues();
        var sx = wMax / (ext.z - ext.x);
        var sy = hMax / (ext.w - ext.y);
        if (leaveRatio && Math.Abs(sx - sy) > 0.0001f)
        {
            if (sx > sy)
            {
                sx = sy;
            }
            else
            {
                sy = sx;
            }
        }

        SetScale(sx, sy, GraphCenter());
    }

    /// <summary>
    /// The setter stores the value and applies it about the current GraphCenter through SetScale.
    /// </summary>
    public Vector2 Scale
    {
        get { return _scale; }
        set
        {
            _scale = value;
            SetScale(_scale.x, _scale.y);
        }
    }

    /// <summary>
    /// Records the factors and replaces each vertex's Position with
    /// MathHelpers.PointAtMultipliedDistance of the given centre and factors; _scale holds only the
    /// latest pair.
    /// </summary>
    public void SetScale(float sx, float sy, Vector2 gCenter)
    {
        _scale = new Vector2(sx, sy);
        foreach (Vertex v in _vertices.Values)
        {
            v.Position = MathHelpers.PointAtMultipliedDistance(gCenter, v.Position, sx, sy);
        }
    }

    public void SetScale(float sx, float sy)
    {
        SetScale(sx, sy, GraphCenter());
    }

    /// <summary>
    /// Rotates every vertex counterclockwise by angleRad about point, using the usual rotation
    /// matrix. Both new coordinates are computed from the old Position before it is replaced.
    /// Rotating (1, 0) about (0, 0) by pi/2 gives (0, 1).
    /// </summary>
    public void RotateAround(float angleRad, Vector2 point)
    {
        this.ksi = angleRad;

		float c = Mathf.Cos(ksi);
		float s = Mathf.Sin(ksi);

		foreach (Vertex v in _vertices.Values)
		{
			v.Position = new Vector2(point.x + (v.Position.x - point.x) * c - (v.Position.y - point.y) * s, point.y + (v.Position.x - point.x) * s + (v.Position.y - point.y) * c);
		}
    }

    /// <summary>
    /// Compares squared distances and takes one square root at the end, skipping v0 itself by ID.
    /// With no other vertex, the result is the square root of float.MaxValue.
    /// </summary>
    public float DistanceToNearrestVertexFrom(Vertex v0)
    {
        float min = float.MaxValue;
        foreach (Vertex v in _vertices.Values)
        {
            if (v.ID != v0.ID)
            {
                float dx = v.Position.x - v0.Position.x;
                float dy = v.Position.y - v0.Position.y;
                float t = dx*dx + dy*dy;
                if (t < min)
                {
                    min = t;
                }
            }
        }

        return Mathf.Sqrt(min);
    }

    /// <summary>
    /// Layout settings: how GraphCenter finds the centre, plus size and position values read
    /// through GetCustomSize and GetCustomPosition, which fall back to defaults until set.
    /// </summary>
    public class Config
    {
        public enum CenterFunction
        {
            Rectangle,
            Circle,
            None
        }

        private bool useCustomSize = false;
        private Vector2 customSize;

        private bool useCustomPosition = false;
        private Vector2 customPosition;

        public CenterFunction centerFunction = CenterFunction.Rectangle;
        public bool useCustomCenter = false;
        public Vector2 customCenter;
      
        /// <summary>
        /// IDs of vertices to centre on. Empty means all vertices, and Circle reads only the first
        /// three entries.
        /// </summary>
        public List<int> centerPoints = new List<int>();

        private Vector2 defaultSize = new Vector2(0.75f, 0.5f);
        private Vector2 defaultPosition = new Vector2(0.0f, 0.4f);

        public enum PresetSizes
        {
            Small,
            Medium,
            Large,
            None,
        }

        public Config(CenterFunction centerFunction = CenterFunction.Rectangle)
        {
            this.centerFunction = centerFunction;
        }

        /// <summary>
        /// Keeps the given list object itself, so later changes to that list show here.
        /// </summary>
        public Config(CenterFunction centerFunction, List<int> centerPoints)
        {
            this.centerFunction = centerFunction;
            this.centerPoints = centerPoints;
        }

        public void SetCenterFunction(CenterFunction centerFunction)
        {
            this.centerFunction = centerFunction;
        }

        public void SetCenterFunction(CenterFunction centerFunction, List<int> centerPoints)
        {
            this.centerFunction = centerFunction;
            this.centerPoints = centerPoints;
        }

        /// <summary>
        /// Switching to None is what makes GraphCenter return customCenter; within this class, only
        /// ToString reads useCustomCenter.
        /// </summary>
        public void SetCustomCenter(Vector2 center)
        {
            this.centerFunction = CenterFunction.None;
            this.customCenter = center;
            this.useCustomCenter = true;
        }

        public void SetCustomSize(Vector2 size)
        {
            customSize = size;
            useCustomSize = true;
        }

        /// <summary>
        /// A preset sets customSize, and the device checks may then replace it; the iPhone5 check
        /// runs last and wins when both match. None returns before useCustomSize is set, leaving
        /// any earlier size in effect.
        /// </summary>
        public void SetPresetSize(PresetSizes s)
        {
            switch (s)
            {
                case PresetSizes.Small:
                    customSize = new Vector2(0.399f, 0.2993f);
                    break;
                case PresetSizes.Medium:
                    customSize = new Vector2(0.5833f, 0.5043f);
                    break;
                case PresetSizes.Large:
                    customSize = new Vector2(0.6425781f, 0.6347656f);
                    break;
                case PresetSizes.None:
                    return;
            }

            if (QualitySetter.Is_iPhone())
            {
				customSize = new Vector2(0.859375f, 0.53125f);
            }

            if (QualitySetter.iPhone5())
            {
				customSize = new Vector2(0.859375f, 0.5140845f);
            }

            useCustomSize = true;
        }

        public Vector2 GetCustomSize()
        {
            return useCustomSize ? customSize : defaultSize;
        }

        public void SetCustomPosition(Vector2 position)
        {
            useCustomPosition = true;
            customPosition = position;
        }

        /// <summary>
        /// On iPhone the default position is raised by 0.2 on y, giving (0, 0.6); a custom position
        /// is returned unchanged on any device.
        /// </summary>
        public Vector2 GetCustomPosition()
        {
            if (QualitySetter.Is_iPhone())
            {
                return useCustomPosition ? customPosition : (defaultPosition + new Vector2(0f, 0.2f));
            }

            return useCustomPosition ? customPosition : defaultPosition;
        }

        public bool ContainsCenterPoints()
        {
            return centerPoints != null && centerPoints.Count > 0;
        }

        /// <summary>
        /// Lists the centre points, or notes all points when the list is empty; with None or a null
        /// list, only a line break follows the function name.
        /// </summary>
        public override string ToString()
        {
            string s = "Config :: CenterFunction." + centerFunction;
            if (centerPoints != null && centerFunction != CenterFunction.None)
            {
                if (centerPoints.Count == 0)
                {
                    s += " (all points)\n";
                }
                else
                {
                    s += " (";
                    for (int i = 0; i < centerPoints.Count; i++)
                    {
                        s += centerPoints[i];
                        s += i < centerPoints.Count - 1 ? ", " : ")\n";
                    }
                }
            }
            else {
                s += "\n";
            }

            if (useCustomCenter)
            {
                s += "custom center at " + customCenter + "\n";
            }

            if (useCustomSize)
            {
                s += "custom size : " + customSize + "\n";
            }

            if (useCustomPosition)
            {
                s += "custom position : " + customPosition + "\n";
            }

            return s;
        }
    }

    public class Edge
    {
        public enum EdgeTypes
        {
            Default,
            Directed,
        }

        public int V1;
        public int V2;

        public EdgeTypes Type;

        /// <summary>
        /// A loop is logged, but the edge is still built.
        /// </summary>
        public Edge(int a, int b, EdgeTypes t = EdgeTypes.Default)
        {
            if (a == b) Debug.LogError("Loops are forbidden: (" + a + ", " + b +") is a loop.");
            V1 = a;
            V2 = b;
            Type = t;
        }

        public override String ToString()
        {
            switch(Type) { 
			    case EdgeTypes.Default:
				    return "{ " + V1 + " <-> " + V2 + " }";
			    case EdgeTypes.Directed:
				    return "{ " + V1 + " -" + "> " + V2 + " }";
                default:
                    return string.Empty;
            }
        }
    }

    public class Vertex
    {
        public enum VertexTypes
        {
            Default,
            Flipping,
            Teleporting
        }
        public int ID;
        public Vector2 Position;
        public VertexTypes Type;
        public int BoundedID;

        public Vertex(int id, Vector2 position, VertexTypes t = VertexTypes.Default, int boundedID = 0)
        {
            ID = id;
            Position = position;
            Type = t;
            BoundedID = boundedID;
        }

        public override String ToString()
        {
            return ID + " : " + Position + "; type: " + Type;
        }
    }
}
