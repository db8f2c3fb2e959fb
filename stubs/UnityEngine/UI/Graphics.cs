// Stand-in for uGUI's graphics: they hold what they show and draw nothing.
namespace UnityEngine.UI {
    public class Graphic : MonoBehaviour {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Graphic {
        public Sprite sprite { get; set; }

        public void SetNativeSize() {
        }
    }

    public class RawImage : Graphic {
        public Texture texture { get; set; }
    }
}
