/*
 * A reset-option enum and a ScriptableObject asset that holds an ordered frame array, a loop flag
 * and a per-frame duration.
 */
using UnityEngine;

namespace UnityToolbag
{
    public enum SpriteFrameAnimationResetOption
    {
        DontReset,
        ResetIfNew,
        ResetAlways
    }

    public class SpriteFrameAnimation : ScriptableObject
    {
        public bool loop;
        public float frameDuration = 15.0f;
        public Sprite[] frames = new Sprite[0];
    }
} // UnityToolbag
