/*
 * An empty PropertyAttribute that can be placed on serialized fields as a marker.
 */
using UnityEngine;

namespace UnityToolbag {
    public class SortingLayerAttribute : PropertyAttribute {

    }
} // UnityToolbag
