// Stand-in for the Unity engine (UnityEngine): Mathf (float maths) and Random (one shared generator).
// Not the engine; written for this project's scripts from the way they call it.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;

        public static float Floor(float f) => (float)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
    }

    /// <summary>The engine's random numbers: one shared generator, reseeded by InitState.</summary>
    public static class Random
    {
        static System.Random s_rng = new System.Random();
        static readonly object s_lock = new object();

        public static void InitState(int seed) { lock (s_lock) s_rng = new System.Random(seed); }

        /// <summary>A float between min and max, both included.</summary>
        public static float Range(float min, float max) { lock (s_lock) return min + (max - min) * (s_rng.Next(0, (1 << 24) + 1) / (float)(1 << 24)); }

        /// <summary>An int from min (included) to max (excluded); min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            lock (s_lock)
            {
                if (max > min) return s_rng.Next(min, max);
                if (max == min) return min;
                return max + 1 + s_rng.Next(0, min - max); // reversed bounds: (max, min]
            }
        }
    }
}
