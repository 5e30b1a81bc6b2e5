// Stand-in for Unity's UnityEngine.LineRenderer: holds the line's points; widths and colours are taken and not kept,
// as nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private readonly List<Vector3> _positions = new List<Vector3>();

        public int positionCount { get { return _positions.Count; } }

        public void SetWidth(float start, float end)
        {
        }

        public void SetColors(Color start, Color end)
        {
        }

        public void SetVertexCount(int count)
        {
            while (_positions.Count < count)
            {
                _positions.Add(Vector3.zero);
            }
            _positions.RemoveRange(count, _positions.Count - count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return _positions[index];
        }
    }
}
