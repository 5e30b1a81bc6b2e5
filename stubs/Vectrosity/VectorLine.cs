// Stand-in for Vectrosity's VectorLine, LineType and EndCap: a line keeps its points, material, width, sorting
// layer and end cap (by the name it was set up under), with a GameObject made for it; Draw3D hands its points to a
// LineRenderer on that object, so the line shows as the engine's lines do. Nothing is rendered.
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
        private static readonly HashSet<string> _endCaps = new HashSet<string>();

        private string _endCap;
        // The caller's array itself, as the library keeps it: changing an element and calling Draw3D moves the line.
        private Vector3[] _points;

        static VectorLine()
        {
            Engine.OnReset += _endCaps.Clear;
        }

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
        {
            _points = points;
            this.material = material;
            lineWidth = width;
            vectorObject = new GameObject(name);
        }

        public Material material { get; set; }
        public float lineWidth { get; set; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public GameObject vectorObject { get; private set; }

        // The name of an end cap registered with SetEndCap; null or empty for none.
        public string endCap
        {
            get { return _endCap; }
            set
            {
                if (!string.IsNullOrEmpty(value) && !_endCaps.Contains(value))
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
            drawn.SetVertexCount(_points.Length);
            for (int i = 0; i < _points.Length; i++)
            {
                drawn.SetPosition(i, _points[i]);
            }
        }

        public void Resize(Vector3[] newPoints)
        {
            _points = newPoints;
        }

        public static void SetEndCap(string name, EndCap capType, Material material, Texture2D texture)
        {
            _endCaps.Add(name);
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
