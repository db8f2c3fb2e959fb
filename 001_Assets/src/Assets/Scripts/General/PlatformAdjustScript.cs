/*
 * Scales the UI drag threshold to the screen size once at startup and then removes this component.
 * The static method can also be called directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlatformAdjustScript : MonoBehaviour
{

    public static void AdjustDragThreshold()
    {
        // Integer sum of both sides divided by 50. For example, 1920x1080 gives 3000/50 = 60
        // pixels.
        int newPixelThreshold = (Screen.width + Screen.height) / 50;
        if (EventSystem.current != null)
        {
            EventSystem.current.pixelDragThreshold = newPixelThreshold;
        }
        else
        {
            Debug.LogWarning("[AdjustDragThreshold] UnityEngine.EventSystems.EventSystem.current is NULL!");
        }

        Debug.Log(string.Format("PixelThreshold w={0} h={1} threshold={2}", Screen.width, Screen.height, newPixelThreshold));
    }

    void Start()
    {
        AdjustDragThreshold();
        Destroy(this);
    }
}
