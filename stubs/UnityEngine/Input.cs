// Stand-in for UnityEngine.Input (Unity engine): mouse, one touch mirroring it or several held fingers, keys and the scroll axis, set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Menu
    }

    public static class Input
    {
        internal static bool held, wasHeld, down, up;
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static float scroll, scrollNow;
        private static Vector3 lastPosition;
        private static Touch[] touchList = new Touch[0];
        internal static Vector2[] fingers = new Vector2[0];
        private static Vector2[] lastFingers = new Vector2[0];

        public static Vector3 mousePosition { get; internal set; }

        internal static void Reset()
        {
            held = wasHeld = down = up = false;
            keysHeld.Clear();
            keysBefore.Clear();
            keysDown.Clear();
            keysUp.Clear();
            scroll = scrollNow = 0;
            mousePosition = lastPosition = Vector3.zero;
            touchList = new Touch[0];
            fingers = lastFingers = new Vector2[0];
        }

        internal static void BeginFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            keysDown.Clear();
            keysUp.Clear();
            foreach (KeyCode k in keysHeld) if (!keysBefore.Contains(k)) keysDown.Add(k);
            foreach (KeyCode k in keysBefore) if (!keysHeld.Contains(k)) keysUp.Add(k);
            scrollNow = scroll;
            scroll = 0;
            Vector2 delta = down ? Vector2.zero : (Vector2)(mousePosition - lastPosition);
            if (fingers.Length > 0 || lastFingers.Length > 0)
            {
                touchList = new Touch[System.Math.Max(fingers.Length, lastFingers.Length)];
                for (int i = 0; i < touchList.Length; i++)
                {
                    bool began = i >= lastFingers.Length, ended = i >= fingers.Length;
                    Vector2 at = ended ? lastFingers[i] : fingers[i], moved = began || ended ? Vector2.zero : at - lastFingers[i];
                    TouchPhase phase = began ? TouchPhase.Began : ended ? TouchPhase.Ended : moved.sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
                    // Every touch gets a tapCount of 1 in this stub, here and for the mouse touch
                    // below, while Unity counts quick successive taps.
                    touchList[i] = new Touch { fingerId = i, position = at, deltaPosition = moved, phase = phase, tapCount = 1 };
                }
            }
            else if (held || up)
            {
                TouchPhase phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : delta.sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
                touchList = new[] { new Touch { fingerId = 0, position = mousePosition, deltaPosition = delta, phase = phase, tapCount = 1 } };
            }
            else
            {
                touchList = new Touch[0];
            }
        }

        internal static void EndFrame()
        {
            wasHeld = held;
            keysBefore.Clear();
            keysBefore.UnionWith(keysHeld);
            lastPosition = mousePosition;
            lastFingers = fingers;
        }

        /// <summary>
        /// Only button 0 is modelled, so buttons 1 and 2 always read false here, while Unity
        /// reports the secondary and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        public static int touchCount { get { return touchList.Length; } }

        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        /// <summary>
        /// Any other axis name gives 0 in this stub, while Unity returns input for axes set up in
        /// its Input Manager and throws an ArgumentException for names that are not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scrollNow : 0f; }
    }
}
