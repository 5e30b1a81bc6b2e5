// Stand-in for Unity's UnityEngine.AudioSource: plays its clip silently for the clip's length (over and over if
// loop), with a volume.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private float _time;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            _time = 0f;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            _time = 0f;
            isPlaying = false;
        }

        internal override void EngineUpdate()
        {
            if (!isPlaying)
            {
                return;
            }
            _time += Time.deltaTime;
            if (clip == null || (!loop && _time >= clip.length))
            {
                Stop();
            }
            else if (loop && clip.length > 0f)
            {
                _time %= clip.length;
            }
        }
    }
}
