// Stand-in for Unity's UnityEngine.AnimationClip (the clip asset): a length, a loop flag, timed events, the alpha
// curves it plays over its length (the sprite of the child at a path under the animator's object, from one alpha to
// another), and the animator parameter condition that starts it (empty: the default clip; "Name": bool Name set
// true; "Name=3": int/float Name set to 3; "Name !Other": bool Name set true while bool Other is false).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length;
        public bool loop;
        public string condition;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public List<AlphaCurve> alphaCurves = new List<AlphaCurve>();

        public sealed class AlphaCurve
        {
            public string path;
            public float from;
            public float to;
        }
    }
}
