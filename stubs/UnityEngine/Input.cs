// Stand-in for UnityEngine.Input: no key is down unless a caller (the start delivering input, or a test)
// presses it; no mouse button is down, and the mouse stays at (0, 0).
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        // The key goes down in the coming frame and stays held until Release.
        public static void Press(KeyCode key) {
            held.Add(key);
            down.Add(key);
        }

        public static void Release(KeyCode key) {
            held.Remove(key);
        }

        public static bool GetKeyDown(KeyCode key) {
            return down.Contains(key);
        }

        public static bool GetKey(KeyCode key) {
            return held.Contains(key);
        }

        public static bool anyKeyDown {
            get { return down.Count > 0; }
        }

        public static bool GetMouseButtonDown(int button) {
            return false;
        }

        public static bool GetMouseButton(int button) {
            return false;
        }

        public static bool GetMouseButtonUp(int button) {
            return false;
        }

        public static Vector3 mousePosition {
            get { return Vector3.zero; }
        }

        internal static void EndFrame() {
            down.Clear();
        }

        internal static void Reset() {
            held.Clear();
            down.Clear();
        }
    }
}
