// Stand-in for Unity's UnityEngine.ParticleSystem: holds its settings; Play only marks it playing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
        public Color startColor { get; set; } = Color.white;
        public int maxParticles { get; set; } = 1000;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }
}
