// Stand-in for Unity's immediate-mode GUI: nothing is drawn; a control acts on input that a caller
// (the start delivering input, or a test) queues: a click on the button or toggle with a text. A field
// keeps its text.
using System.Collections.Generic;

namespace UnityEngine {
    public enum ScaleMode {
        StretchToFill,
        ScaleAndCrop,
        ScaleToFit
    }

    public enum TextAnchor {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public struct Matrix4x4 {
        /// <summary>
        /// Gives an all-zero matrix whatever the arguments, while Unity builds the translate,
        /// rotate and scale matrix.
        /// </summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
            return new Matrix4x4();
        }
    }

    [System.Serializable]
    public class GUIStyleState {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    // serializable, as Unity's: a script's style is part of its scene or prefab, and a copy has its own
    [System.Serializable]
    public class GUIStyle {
        public GUIStyle() {
        }

        public GUIStyle(GUIStyle other) {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            hover = new GUIStyleState { background = other.hover.background, textColor = other.hover.textColor };
            fontSize = other.fontSize;
            alignment = other.alignment;
            name = other.name;
        }

        public static GUIStyle none {
            get { return new GUIStyle(); }
        }

        public string name { get; set; } = string.Empty;
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }

        // A plain font metric: a character is half the font size wide, a line 1.2 times it high;
        // 0 is the default size, 13.
        float Size {
            get { return fontSize > 0 ? fontSize : 13f; }
        }

        float LineHeight {
            get { return Mathf.Ceil(Size * 1.2f); }
        }

        static string[] Lines(GUIContent content) {
            return (content.text ?? string.Empty).Split('\n');
        }

        // the size of the content on one line per line of text
        public Vector2 CalcSize(GUIContent content) {
            // Unity measures the font's glyphs. Here ten characters at the default size give 10 *
            // 13 / 2 = 65 wide and Ceil(13 * 1.2) = 16 high.
            var longest = 0;
            var lines = Lines(content);
            foreach (var line in lines) { longest = Mathf.Max(longest, line.Length); }
            return new Vector2(longest * Size / 2f, lines.Length * LineHeight);
        }

        // the height of the text wrapped at this width
        public float CalcHeight(GUIContent content, float width) {
            var rows = 0;
            foreach (var line in Lines(content)) {
                // A 40-character line at size 13 and width 100 takes Ceil(260 / 100) = 3 rows, so
                // 48 high. A width of 0 or less counts one row per line.
                rows += width <= 0f ? 1 : Mathf.Max(1, Mathf.CeilToInt(line.Length * Size / 2f / width));
            }
            return rows * LineHeight;
        }
    }

    public class GUISkin : Object {
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle textField = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
        public GUIStyle scrollView = new GUIStyle();
        public GUIStyle horizontalScrollbar = new GUIStyle();
        public GUIStyle verticalScrollbar = new GUIStyle();

        public GUIStyle GetStyle(string styleName) {
            // Always a new blank style with this name. Unity returns the skin's own style of that
            // name.
            return new GUIStyle { name = styleName };
        }
    }

    public class GUIContent {
        public string text;

        public GUIContent(string text) {
            this.text = text;
        }
    }

    public sealed class GUILayoutOption {
    }

    public class Event {
        /// <summary>
        /// One fixed event that is never null. Unity's Event.current is the event being processed
        /// at the time.
        /// </summary>
        public static Event current { get; } = new Event();

        public Vector2 mousePosition { get; set; }
    }

    public static class GUIUtility {
        /// <summary>
        /// Does nothing here, while Unity rotates GUI.matrix about the pivot.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
        }
    }

    public static class GUI {
        static readonly List<string> clicks = new List<string>();
        static HashSet<string> drawn = new HashSet<string>();
        static HashSet<string> shown = new HashSet<string>();

        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();

        // The next frame, the button or toggle with this text is clicked.
        public static void QueueClick(string text) {
            clicks.Add(text);
        }

        // The texts of the buttons and toggles drawn in the last frame.
        public static IEnumerable<string> Shown {
            get { return shown; }
        }

        internal static void EndFrame() {
            clicks.Clear();
            shown = drawn;
            drawn = new HashSet<string>();
        }

        static bool Clicked(string text) {
            if (text != null) {
                drawn.Add(text);
            }
            // One queued click goes to the first control drawn with that text. Clicks that no
            // control took are dropped at EndFrame.
            return text != null && clicks.Remove(text);
        }

        public static bool Button(Rect position, string text) { return Clicked(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(text); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Clicked(image == null ? null : image.name); }

        public static bool Toggle(Rect position, bool value, string text) { return Clicked(text) ? !value : value; }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Clicked(text) ? !value : value; }

        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }

        /// <summary>
        /// Returns the text unchanged, so typing never reaches it. Unity returns the edited text.
        /// </summary>
        public static string TextField(Rect position, string text, GUIStyle style) { return text; }
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return password; }

        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical,
            GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public static class GUILayout {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
            GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
            GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(new Rect(), text); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(new Rect(), value, text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
    }
}
