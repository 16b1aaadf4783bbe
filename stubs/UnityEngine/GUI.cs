// Stand-in for Unity's immediate-mode GUI (IMGUI): GUI, GUILayout, GUILayoutOption, GUISkin and
// GUIStyle, and TextAnchor. Nothing is rendered: each Box/Button drawn records its text for the frame, and the host
// dump prints GUI.Recorded. Buttons are never clicked here (they return false) and sliders keep
// their value. What is drawn inside an area of no size is clipped, as on screen, and not recorded.
// The host calls GUI.BeginFrame() before the frame's OnGUI calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class GUIStyle
    {
        public string name { get; set; }
        public bool wordWrap { get; set; }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }

        public GUIStyle() { name = ""; }
        internal GUIStyle(string name, TextAnchor alignment) { this.name = name; this.alignment = alignment; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle("box", TextAnchor.UpperCenter) { wordWrap = false };
        public GUIStyle button { get; set; } = new GUIStyle("button", TextAnchor.MiddleCenter);
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle("horizontalslider", TextAnchor.UpperLeft);
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle("horizontalsliderthumb", TextAnchor.UpperLeft);
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle("verticalscrollbar", TextAnchor.UpperLeft);
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle("verticalscrollbarthumb", TextAnchor.UpperLeft);
    }

    public static class GUI
    {
        static GUISkin defaultSkin, current;
        static List<string> frame = new List<string>();

        /// <summary>The shared skin; its styles keep changes made to them. Null restores the built-in skin.</summary>
        public static GUISkin skin
        {
            get { return current ?? (current = defaultSkin ?? (defaultSkin = ScriptableObject.CreateInstance<GUISkin>())); }
            set { current = value; }
        }

        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;

        /// <summary>Texts of the boxes and buttons drawn in the last frame (empty boxes left out).</summary>
        public static IReadOnlyList<string> Recorded { get { return frame; } }

        /// <summary>Called by the player loop before OnGUI: a new record, and GUI state reset as each OnGUI starts in Unity.</summary>
        public static void BeginFrame()
        {
            frame = new List<string>();
            current = null;
            color = contentColor = backgroundColor = Color.white;
            GUILayout.groups.Clear();
            GUILayout.emptyAreas.Clear();
        }

        internal static void Record(string text) { if (!string.IsNullOrEmpty(text) && !GUILayout.emptyAreas.Contains(true)) frame.Add(text); }

        public static void Box(Rect position, string text) { Record(text); }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public static class GUILayout
    {
        internal static readonly Stack<string> groups = new Stack<string>();
        internal static readonly Stack<bool> emptyAreas = new Stack<bool>();

        static void Begin(string kind) { groups.Push(kind); }

        static void End(string kind)
        {
            if (groups.Count == 0) Debug.LogError("End" + kind + ": Begin" + kind + " must be called first.");
            else if (groups.Peek() != kind) Debug.LogError("End" + kind + " called while a " + groups.Peek() + " group is open: Begin and End calls must be balanced.");
            else groups.Pop();
        }

        public static void BeginArea(Rect screenRect) { Begin("Area"); emptyAreas.Push(screenRect.width <= 0 || screenRect.height <= 0); }
        public static void EndArea() { End("Area"); if (emptyAreas.Count > 0) emptyAreas.Pop(); }
        public static void BeginVertical(params GUILayoutOption[] options) { Begin("Vertical"); }
        public static void EndVertical() { End("Vertical"); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { Begin("Horizontal"); }
        public static void EndHorizontal() { End("Horizontal"); }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            Begin("ScrollView");
            return scrollPosition;
        }

        public static void EndScrollView() { End("ScrollView"); }

        public static void Box(string text, params GUILayoutOption[] options) { GUI.Record(text); }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Record(text);
            return false;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption("fixedWidth", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("fixedHeight", height); }
    }
}
