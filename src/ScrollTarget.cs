/*
 * Per-layer settings only: stick-to-root flag, parallax factor and duplicate flag.
 */
using UnityEngine;

public class ScrollTarget : MonoBehaviour
{
    public bool StickToRoot;
    public float ParalaxFactor = 1.0f;
    public bool Duplicate = true;
}
