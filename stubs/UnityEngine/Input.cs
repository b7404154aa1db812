// Stand-in for the Unity engine (UnityEngine): Input, set by the host for the coming frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Host setters: PressKey (down and held for the coming frame),
    /// SetAxis (kept until changed), SetTouches (the coming frame only), acceleration (kept).
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touchList = new Touch[0];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static int touchCount => touchList.Length;
        public static Vector3 acceleration { get; set; }

        public static void PressKey(KeyCode key) { down.Add(key); held.Add(key); }
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void SetTouches(params Touch[] t) => touchList = t ?? new Touch[0];

        internal static void EndFrame()
        {
            down.Clear(); held.Clear();
            touchList = new Touch[0];
        }
        internal static void Clear() { EndFrame(); axes.Clear(); acceleration = default(Vector3); }
    }
}
