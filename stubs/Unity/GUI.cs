// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI): it draws nothing, keeps the
// labels and buttons of the last pass for the start to show, and answers a button with true when
// the start has queued a click on its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            fontSize = other.fontSize;
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static List<string> pass = new List<string>();
        static readonly List<string> clicks = new List<string>();

        public static GUISkin skin = new GUISkin();

        /// <summary>
        /// What the last OnGUI pass drew, one line an item.
        /// </summary>
        public static List<string> drawn = new List<string>();

        /// <summary>
        /// A click on the button with this label, answered in the next pass.
        /// </summary>
        public static void Click(string label) { clicks.Add(label); }

        internal static void BeginPass() { pass = new List<string>(); }

        internal static void EndPass()
        {
            drawn = pass;
            clicks.Clear();
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            pass.Add("window: " + text);
            func(id);
            return clientRect;
        }

        public static void Label(Rect position, string text, GUIStyle style) { pass.Add("label: " + text); }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            pass.Add("button: " + text);
            return clicks.Remove(text);
        }
    }
}
