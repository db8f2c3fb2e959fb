// Stand-in for UnityEngine.Canvas and CanvasGroup: they hold their settings.
namespace UnityEngine {
    public class Canvas : Behaviour {
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour {
        public float alpha { get; set; } = 1f;
    }
}
