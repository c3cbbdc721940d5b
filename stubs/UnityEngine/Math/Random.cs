// Stand-in for UnityEngine's Random (plain headless engine replacement).

namespace UnityEngine
{
    /// <summary>
    /// Unity's static random source, backed by a System.Random with a fixed seed so every run draws
    /// the same numbers; InitState(seed) restarts it. Range(int, int) excludes max; Range(float, float)
    /// and value include both ends.
    /// </summary>
    public static class Random
    {
        /// <summary>The seed the generator starts from (and InitState can return to).</summary>
        public const int DefaultSeed = 12345;

        private static System.Random s_Rng = new System.Random(DefaultSeed);

        // 2^24 + 1 evenly spaced floats from 0 to 1, both included.
        private const int kSteps = 1 << 24;

        private static float NextInclusive01() => (float)(s_Rng.Next(kSteps + 1) / (double)kSteps);

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => NextInclusive01();

        /// <summary>A float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = NextInclusive01();
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// <summary>An int in [minInclusive, maxExclusive); min when they are equal; (max, min] when min is larger.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)s_Rng.NextInt64(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive)
                return (int)((long)minInclusive - s_Rng.NextInt64(0, (long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
