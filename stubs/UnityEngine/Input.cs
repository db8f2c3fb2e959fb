// Stand-in for UnityEngine.Input: no key is down unless a caller (the start delivering input, or a test) presses it.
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

        internal static void EndFrame() {
            down.Clear();
        }

        internal static void Reset() {
            held.Clear();
            down.Clear();
        }
    }
}
