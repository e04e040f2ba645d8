// Stand-in for UnityEngine.GUI and GUILayout (Unity engine): buttons clickable by label, labels recorded for the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption { }

    public class GUISkin : Object { }

    public static class GUI
    {
        internal static string pendingClick;
        internal static readonly List<string> shown = new List<string>();
        private static readonly List<string> drawing = new List<string>();

        public static GUISkin skin { get; set; }

        internal static void Reset()
        {
            pendingClick = null;
            shown.Clear();
            drawing.Clear();
        }

        internal static void BeginFrame() { drawing.Clear(); }

        internal static void EndFrame()
        {
            pendingClick = null;
            shown.Clear();
            shown.AddRange(drawing);
        }

        internal static bool Clicked(string label)
        {
            drawing.Add("[" + label + "]");
            if (pendingClick != label) return false;
            pendingClick = null;
            return true;
        }

        internal static void Shown(string text) { drawing.Add(text); }

        public static bool Button(Rect position, string text) { return Clicked(text); }

        public static void Label(Rect position, string text) { Shown(text); }
    }

    public static class GUILayout
    {
        /// <summary>
        /// The options are ignored in this stub, while Unity uses them to size and place the
        /// control in its layout.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Shown(text); }
    }
}
