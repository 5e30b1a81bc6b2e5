/*
 * An empty component added through the UnityToolbag menu. Compiler warning CS0618 about obsolete
 * APIs is suppressed around it.
 */
#pragma warning disable 0618

using UnityEngine;

namespace UnityToolbag
{
	[AddComponentMenu("UnityToolbag/SortingLayerExposed")]
	public class SortingLayerExposed : MonoBehaviour
	{

	}
} // UnityToolbag
#pragma warning restore 0618
