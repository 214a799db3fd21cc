// Stand-in for the engine's Random: random numbers, rotations and points from one System.Random that the engine can reseed.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        // The engine stand-in reseeds this (for repeatable tests).
        internal static void InitState(int seed) { generator = new System.Random(seed); }

        // A float in 0..1, both ends included.
        public static float value => (float)(generator.Next() / (double)(int.MaxValue - 1));

        // A float between min and max, both included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        // An int from min up to but not including max; min when they are equal; in (max, min] when min > max.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return generator.Next(minInclusive, maxExclusive);
            if (minInclusive == maxExclusive) return minInclusive;
            return maxExclusive + 1 + generator.Next(0, minInclusive - maxExclusive);
        }

        // A rotation drawn evenly from all rotations.
        public static Quaternion rotation
        {
            get
            {
                double u1 = generator.NextDouble(), u2 = generator.NextDouble(), u3 = generator.NextDouble();
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion(
                    (float)(a * Math.Sin(2 * Math.PI * u2)),
                    (float)(a * Math.Cos(2 * Math.PI * u2)),
                    (float)(b * Math.Sin(2 * Math.PI * u3)),
                    (float)(b * Math.Cos(2 * Math.PI * u3)));
            }
        }
    }
}
