// Stand-in for the Unity engine (UnityEngine): Mathf and Random.
using System;

namespace UnityEngine
{
    /// Float math helpers, as Unity defines them.
    public static class Mathf
    {
        public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
        public const float Infinity = float.PositiveInfinity;
        public static readonly float Epsilon = float.Epsilon;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static bool Approximately(float a, float b)
            => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
        public static float DeltaAngle(float c, float t) { float d = Repeat(t - c, 360f); return d > 180f ? d - 360f : d; }
    }

    /// Engine random numbers; InitState seeds them (the host may call it for repeatable runs).
    public static class Random
    {
        static System.Random _rng = new System.Random();
        /// <summary>
        /// A seed here selects a System.Random sequence, so the same seed gives other numbers than
        /// Unity's own generator gives for it.
        /// </summary>
        public static void InitState(int seed) { _rng = new System.Random(seed); }
        /// In [0, 1], both ends included.
        public static float value => (float)(_rng.Next(0x1000001) / (double)0x1000000);
        /// Float: in [min, max]. Int: in [min, max), min when they are equal.
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max > min ? min + _rng.Next(max - min) : max < min ? min - _rng.Next(min - max) : min;
        public static Vector2 insideUnitCircle
        {
            get { double r = Math.Sqrt(_rng.NextDouble()), t = _rng.NextDouble() * 2 * Math.PI; return new Vector2((float)(r * Math.Cos(t)), (float)(r * Math.Sin(t))); }
        }
    }
}
