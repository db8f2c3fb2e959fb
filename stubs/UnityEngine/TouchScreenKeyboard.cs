// Stand-in for UnityEngine.TouchScreenKeyboard: there is no on-screen keyboard here, so it closes at once with the text it was given.
namespace UnityEngine {
    public enum TouchScreenKeyboardType {
        Default
    }

    public class TouchScreenKeyboard {
        public string text;
        public bool done;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection) {
            return new TouchScreenKeyboard { text = text, done = true };
        }
    }
}
