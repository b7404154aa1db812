// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI that draws nothing; buttons return the host's pending clicks.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter = 4 }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { alignment = other.alignment; fontSize = other.fontSize; }
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle(), label = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }

    public class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    /// <summary>Lays out nothing. Button(text) is true once after the host's GUILayout.Click(text) (outside Unity's API); clicks are dropped on EngineHost.Reset.</summary>
    public static class GUILayout
    {
        static readonly List<string> _clicks = new List<string>();
        static GUILayout() { EngineHost.Resetting += () => _clicks.Clear(); }

        public static void Click(string text) { _clicks.Add(text); }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return _clicks.Remove(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
    }
}
