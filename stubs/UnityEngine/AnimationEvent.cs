// Stand-in for Unity's UnityEngine.AnimationEvent: a message sent when a clip reaches `time`.
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }
}
