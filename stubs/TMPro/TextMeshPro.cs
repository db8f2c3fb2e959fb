// Stand-in for TextMesh Pro: text components that hold their text and draw nothing.
using UnityEngine;

namespace TMPro {
    public class TMP_Text : MonoBehaviour {
        public string text { get; set; } = string.Empty;
    }

    public class TextMeshPro : TMP_Text {
    }

    public class TextMeshProUGUI : TMP_Text {
    }

    public class TMP_InputField : UnityEngine.UI.Selectable {
        public string text { get; set; } = string.Empty;
    }
}
