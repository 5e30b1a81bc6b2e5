// Stand-in for Unity's UnityEngine.AnimationClip (the clip asset): a length, a loop flag, timed events, and the
// animator parameter condition that starts it (empty: the default clip; "Name": bool Name set true; "Name=3":
// int/float Name set to 3).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length;
        public bool loop;
        public string condition;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }
}
