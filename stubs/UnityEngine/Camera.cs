// Stand-in for UnityEngine.Camera: an orthographic camera looking down its forward axis over the whole
// screen; it maps world points to the viewport and the screen, and draws nothing.
using System.Linq;

namespace UnityEngine {
    public class Camera : Behaviour {
        // half the height of the view in world units, Unity's default
        public float orthographicSize { get; set; } = 5f;

        // the first enabled camera tagged "MainCamera", as Unity's
        public static Camera main {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        // (0, 0) bottom left, (1, 1) top right; z is the distance in front of the camera
        public Vector3 WorldToViewportPoint(Vector3 position) {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var aspect = (float)Screen.width / Screen.height;
            return new Vector3(0.5f + local.x / (2f * orthographicSize * aspect), 0.5f + local.y / (2f * orthographicSize), local.z);
        }

        // in pixels from the bottom left
        public Vector3 WorldToScreenPoint(Vector3 position) {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
