// Stand-in for Vectrosity's VectorLine, LineType and EndCap: a line keeps its points, material, width, colour,
// sorting layer and end cap, with a GameObject made for it; Draw3D hands its points to a LineRenderer on that object,
// so the line shows as the engine's lines do. Nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Discrete,
    }

    public enum EndCap
    {
        Mirror,
    }

    public class VectorLine
    {
        private sealed class EndCapInfo
        {
            public EndCap capType;
            public Material material;
            public Texture2D texture;
        }

        private static readonly Dictionary<string, EndCapInfo> _endCaps = new Dictionary<string, EndCapInfo>();

        private string _endCap;

        static VectorLine()
        {
            Engine.OnReset += _endCaps.Clear;
        }

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
        {
            this.name = name;
            points3 = points;
            this.material = material;
            lineWidth = width;
            this.lineType = lineType;
            color = Color.white;
            vectorObject = new GameObject(name);
        }

        public string name { get; set; }
        // The caller's array itself, as the library keeps it: changing an element and calling Draw3D moves the line.
        public Vector3[] points3 { get; private set; }
        public Material material { get; set; }
        public float lineWidth { get; set; }
        public LineType lineType { get; private set; }
        public Color color { get; set; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public GameObject vectorObject { get; private set; }

        // The name of an end cap registered with SetEndCap; null or empty for none.
        public string endCap
        {
            get { return _endCap; }
            set
            {
                if (!string.IsNullOrEmpty(value) && !_endCaps.ContainsKey(value))
                {
                    Debug.LogError("VectorLine: end cap \"" + value + "\" is not set up");
                    return;
                }
                _endCap = value;
            }
        }

        public void Draw3D()
        {
            LineRenderer drawn = vectorObject.GetComponent<LineRenderer>();
            if (drawn == null)
            {
                drawn = vectorObject.AddComponent<LineRenderer>();
            }
            drawn.SetVertexCount(points3.Length);
            for (int i = 0; i < points3.Length; i++)
            {
                drawn.SetPosition(i, points3[i]);
            }
        }

        public void Resize(Vector3[] newPoints)
        {
            points3 = newPoints;
        }

        public static void SetEndCap(string name, EndCap capType, Material material, Texture2D texture)
        {
            _endCaps[name] = new EndCapInfo { capType = capType, material = material, texture = texture };
        }

        public static void RemoveEndCap(string name)
        {
            _endCaps.Remove(name);
        }

        public static void Destroy(ref VectorLine line, GameObject go)
        {
            if (line != null && line.vectorObject != go)
            {
                Object.Destroy(line.vectorObject);
            }
            if (go != null)
            {
                Object.Destroy(go);
            }
            line = null;
        }
    }
}
