/*
 * Scales the event system's drag threshold by screen DPI against 160, never below defaultValue: at
 * 320 dpi it is 10, and a DPI of 0 gives 5.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragThresholdUtil : MonoBehaviour
{
    public EventSystem eventSystem;
    public int defaultValue = 5;

    void Start()
    {
        eventSystem.pixelDragThreshold = Mathf.Max(defaultValue, (int)(defaultValue * Screen.dpi / 160f));
    }
}
