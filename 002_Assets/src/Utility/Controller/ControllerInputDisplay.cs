/*
 * Each frame, glides an image toward the EventSystem's selected object and hides it when nothing
 * is selected. UI objects are followed by their RectTransform position; other objects are
 * projected to screen space with the main camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ControllerInputDisplay : MonoBehaviour {
    public Image image;
    public RectTransform imageTransform;
    public float guiSpeed = 10.0f;

    void Update() {
        var gcs = EventSystem.current.currentSelectedGameObject;
        bool shouldShow = false;
        if (gcs != null) {
            var rt = gcs.GetComponent<RectTransform>();
            if (rt != null) {
                shouldShow = true;
                // MoveTowards caps each step at guiSpeed * deltaTime, e.g. 10 at 60 fps is about
                // 0.17 units per frame.
                imageTransform.position = Vector3.MoveTowards(imageTransform.position, rt.position, guiSpeed * Time.deltaTime);
            } else {
                var mainCamera = Camera.main;
                if (mainCamera != null) {
                    shouldShow = true;
                    var newPosition = mainCamera.WorldToScreenPoint(gcs.transform.position);
                    imageTransform.position = Vector3.MoveTowards(imageTransform.position, newPosition, guiSpeed * Time.deltaTime);
                }
            }
        }
        image.enabled = shouldShow;
    }
}
