// Stand-in for uGUI's layout components: they hold their settings.
namespace UnityEngine.UI {
    public class GridLayoutGroup : MonoBehaviour {
    }

    public class AspectRatioFitter : MonoBehaviour {
        public float aspectRatio { get; set; } = 1f;
    }
}
