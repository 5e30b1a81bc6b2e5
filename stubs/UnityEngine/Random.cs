// Stand-in for Unity's UnityEngine.Random: a static random source, seeded the same at every start and
// Engine.Reset, so that a run with the same input plays the same way; setting `seed` changes it.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random(0);

        public static int seed
        {
            set { _random = new System.Random(value); }
        }

        // 0..1, both ends included.
        public static float value
        {
            get { return (float)(_random.Next(0, 16777217) / 16777216.0); }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // The maximum is excluded; an empty range gives min.
        public static int Range(int min, int max)
        {
            return max > min ? _random.Next(min, max) : min;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }
    }
}
