// Stand-in for UnityEngine.Random on System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value { get { lock (rng) return rng.Next(0, 0x1000001) / 16777216f; } }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>An int in [min, max): max is never returned unless it equals min; with max below min the result is in (max, min].</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            lock (rng) return min < max ? rng.Next(min, max) : (int)rng.NextInt64((long)max + 1, (long)min + 1);
        }
    }
}
