// Stand-in for UnityEngine's Random (plain headless engine replacement).
using System;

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

        /// <summary>A point inside or on the circle of radius 1 (uniform over the disc).</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Rng.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(NextInclusive01());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        /// <summary>A point on the sphere of radius 1 (uniform over the surface).</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = 2.0 * s_Rng.NextDouble() - 1.0;
                double angle = s_Rng.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        /// <summary>A point inside or on the sphere of radius 1 (uniform over the ball).</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                float radius = (float)Math.Cbrt(NextInclusive01());
                return dir * radius;
            }
        }
    }
}
