// Stand-in for Unity's UnityEngine.Renderer: draws nothing; holds enabled, material and sorting, and gives bounds.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Sorting layer names and ids: "Default" is 0, each new name gets the next id.
        private static readonly List<string> _layerNames = new List<string> { "Default" };

        private Material _material;

        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        public string sortingLayerName
        {
            get { return sortingLayerID >= 0 && sortingLayerID < _layerNames.Count ? _layerNames[sortingLayerID] : ""; }
            set
            {
                int id = _layerNames.IndexOf(value ?? "");
                if (id < 0)
                {
                    id = _layerNames.Count;
                    _layerNames.Add(value);
                }
                sortingLayerID = id;
            }
        }

        // The first get gives this renderer its own copy of the material, as in the engine.
        public Material material
        {
            get
            {
                if (_material == null || _material.Owner != this)
                {
                    _material = _material == null ? new Material() : new Material(_material);
                    _material.name = _material.name + " (Instance)";
                    _material.Owner = this;
                }
                return _material;
            }
            set { _material = value; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        // The world-space box around a local box put through the transform (position, rotation, lossy scale).
        protected Bounds WorldBounds(Bounds local)
        {
            Transform t = transform;
            Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 hi = -lo;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = local.center + new Vector3(
                    (i & 1) == 0 ? -local.extents.x : local.extents.x,
                    (i & 2) == 0 ? -local.extents.y : local.extents.y,
                    (i & 4) == 0 ? -local.extents.z : local.extents.z);
                Vector3 p = t.position + t.rotation * Vector3.Scale(t.lossyScale, corner);
                lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
                hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }
}
