// Stand-in for UnityEngine.Input: touches and key presses set by the host for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Ended }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>Host: the touches seen by the next Frame() (cleared after it).</summary>
        public static void SetTouches(params Touch[] t) { touches = t ?? new Touch[0]; }

        /// <summary>Host: GetKeyDown(key) is true during the next Frame() only.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void Clear() { touches = new Touch[0]; keysDown.Clear(); }
    }
}
