// Stand-in for UnityEngine.TouchScreenKeyboard: no keyboard shows; the one last opened is done when a caller
// (the start delivering input, or a test) submits text to it.
namespace UnityEngine {
    public enum TouchScreenKeyboardType {
        Default = 0
    }

    public class TouchScreenKeyboard {
        static TouchScreenKeyboard sOpen;

        public string text { get; set; }
        public bool done { get; private set; }

        TouchScreenKeyboard(string text) {
            this.text = text;
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) {
            sOpen = new TouchScreenKeyboard(text ?? string.Empty);
            return sOpen;
        }

        // The keyboard last opened holds this text and is done.
        public static void Submit(string text) {
            if (sOpen == null) { return; }
            sOpen.text = text;
            sOpen.done = true;
            sOpen = null;
        }
    }
}
