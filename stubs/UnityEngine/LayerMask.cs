// Stand-in for Unity's UnityEngine.LayerMask: a layer number, and the project's layer names.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Layers come from this fixed table, not from project settings as in Unity.
        /// </summary>
        private static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Graph", 8 }, { "Controlls", 9 }
        };

        private int _value;

        public static int NameToLayer(string layerName)
        {
            return _layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask._value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { _value = intVal };
        }
    }
}
