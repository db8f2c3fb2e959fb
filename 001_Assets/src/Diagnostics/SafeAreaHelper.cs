/*
 * Fits this UI element to the screen's safe area by setting its RectTransform offsets. Screen
 * pixels are converted to canvas units by dividing by the canvas scale factor. In the editor,
 * testSafeAreaInEditor replaces the real safe area with a rect made of fixed fractions of the
 * screen.
 */
using UnityEngine;
using com.belvaro;

namespace qualenia.diag {
    public class SafeAreaHelper : MonoBehaviour {

        public bool testSafeAreaInEditor = false;

        void Start() {
            // only test in editor
            if (Application.isEditor && testSafeAreaInEditor) {

                TestApply();
            } else {
                Apply(Screen.safeArea);
            }
        }
            
        void Apply(Rect safeArea) {
            // Handle the rects accordingly to how you need it
            RectTransform rectTransform = GetComponent<RectTransform>();
            Canvas canvas = this.GetComponentInParent<Canvas>();

            QualeniaLogger.Log ("screen=" + Screen.width + "x" + Screen.height + " screen.safe=" + Screen.safeArea +
                " mysafe=" + safeArea.xMin + "," + safeArea.yMin + "," + safeArea.xMax + "," + safeArea.yMax +
                " canvasScale=" + canvas.scaleFactor);
            // Example: a 1000x2000 screen with safe area x 50..950, y 100..1900 and scale factor 2
            // gives offsetMin (25, 50) and offsetMax (-25, -50).
            rectTransform.offsetMin = new Vector2 (safeArea.xMin / canvas.scaleFactor, safeArea.yMin / canvas.scaleFactor);
            rectTransform.offsetMax = new Vector2 (-(Screen.width - safeArea.xMax) / canvas.scaleFactor, -(Screen.height - safeArea.yMax) / canvas.scaleFactor);
        }

        void TestApply() { 
            // iPhone X with default scale
            int sw = Screen.width;
            int sh = Screen.height;

            // Rect takes x, y, width and height, so each fraction is scaled by the current screen
            // size.
            Rect safeArea = new Rect(0.054187194f * sw, 0.064f * sh, 0.89162564f * sw, 0.936f * sh);
            Apply(safeArea);
        }
    }
}
