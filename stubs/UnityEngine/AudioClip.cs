// Stand-in for Unity's UnityEngine.AudioClip: a sound with a name and a length in seconds, no samples.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }

        // Not the engine's Create(name, samples, ...): the start makes its clips with this.
        public static AudioClip Create(string name, float length)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = length;
            return clip;
        }
    }
}
