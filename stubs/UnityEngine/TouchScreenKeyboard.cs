// Stand-in for UnityEngine.TouchScreenKeyboard: no keyboard shows, and none is ever done.
namespace UnityEngine {
    public enum TouchScreenKeyboardType {
        Default = 0
    }

    public class TouchScreenKeyboard {
        public string text { get; set; }

        public bool done {
            // Always false here, unlike Unity's, which turns true on finishing.
            get { return false; }
        }

        TouchScreenKeyboard(string text) {
            this.text = text;
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) {
            return new TouchScreenKeyboard(text ?? string.Empty);
        }
    }
}
