// Stand-in for UnityEngine.UI.Text: holds its text, draws nothing.
namespace UnityEngine.UI {
    public class Text : MonoBehaviour {
        public string text { get; set; } = string.Empty;
    }
}
