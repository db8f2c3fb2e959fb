// Stand-in for UnityEngine.Input: no key or mouse button is down, and the mouse stays at (0, 0), unless a
// caller (the start delivering input, or a test) presses it or moves it.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseHeld = new HashSet<int>();
        static readonly HashSet<int> mouseDown = new HashSet<int>();
        static readonly HashSet<int> mouseUp = new HashSet<int>();

        // The key goes down in the coming frame and stays held until Release.
        public static void Press(KeyCode key) {
            held.Add(key);
            down.Add(key);
        }

        public static void Release(KeyCode key) {
            held.Remove(key);
        }

        // The mouse button (0 left, 1 right, 2 middle) goes down in the coming frame and stays held until ReleaseMouse.
        public static void PressMouse(int button) {
            mouseHeld.Add(button);
            mouseDown.Add(button);
        }

        // The mouse button comes up in the coming frame.
        public static void ReleaseMouse(int button) {
            if (mouseHeld.Remove(button)) { mouseUp.Add(button); }
        }

        // The mouse stands here, in pixels from the bottom left of the screen, from the coming frame.
        public static void MoveMouse(Vector2 position) {
            mousePosition = position;
        }

        public static bool GetKeyDown(KeyCode key) {
            return down.Contains(key);
        }

        public static bool GetKey(KeyCode key) {
            return held.Contains(key);
        }

        public static bool anyKeyDown {
            get { return down.Count > 0 || mouseDown.Count > 0; }
        }

        public static bool GetMouseButtonDown(int button) {
            return mouseDown.Contains(button);
        }

        public static bool GetMouseButton(int button) {
            return mouseHeld.Contains(button);
        }

        public static bool GetMouseButtonUp(int button) {
            return mouseUp.Contains(button);
        }

        public static Vector3 mousePosition { get; private set; }

        internal static void EndFrame() {
            down.Clear();
            mouseDown.Clear();
            mouseUp.Clear();
        }

        internal static void Reset() {
            held.Clear();
            down.Clear();
            mouseHeld.Clear();
            mouseDown.Clear();
            mouseUp.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
