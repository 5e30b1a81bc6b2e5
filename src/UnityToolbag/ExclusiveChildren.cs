/*
 * An empty component, listed in the Add Component menu under UnityToolbag.
 */
using UnityEngine;

namespace UnityToolbag
{
	[AddComponentMenu("UnityToolbag/ExclusiveChildren")]
	public class ExclusiveChildren : MonoBehaviour
	{

	}
}
