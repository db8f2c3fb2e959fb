// Stand-in for TextMesh Pro: text components that hold their text and look, and draw nothing.
using UnityEngine;

namespace TMPro {
    // a colour gradient asset
    public class TMP_ColorGradient : ScriptableObject {
    }

    public class TMP_Text : UnityEngine.UI.Graphic {
        public string text { get; set; } = string.Empty;

        public float alpha {
            get { return color.a; }
            set {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
        public float outlineWidth { get; set; }
        public bool enableVertexGradient { get; set; }
        public TMP_ColorGradient colorGradientPreset { get; set; }

        /// <summary>
        /// Only the string is stored; TextMesh Pro would also mark the text for a new layout and
        /// mesh.
        /// </summary>
        public void SetText(string sourceText) {
            text = sourceText;
        }
    }

    public class TextMeshPro : TMP_Text {
    }

    public class TextMeshProUGUI : TMP_Text {
    }

    public class TMP_InputField : UnityEngine.UI.Selectable {
        public string text { get; set; } = string.Empty;
    }
}
