/*
 * Insets this RectTransform to the screen's safe area by converting the pixel rect into offsets in
 * canvas units. In the editor, an optional scaled test rect replaces Screen.safeArea, and Reset
 * zeroes the offsets.
 */
using UnityEngine;

public class SafeAreaHelper : MonoBehaviour
{
    public bool testSafeAreaInEditor;

    [InspectorButton("Reset")]
    [SerializeField]
    bool reset;


    void Start()
    {
        if (Application.isEditor && testSafeAreaInEditor)
        {
            TestApply();
        }
        else
        {
            Apply(Screen.safeArea);
        }
    }

    void Apply(Rect safeArea)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        // Needs a RectTransform on this object and a Canvas on it or above it.
        Canvas canvas = GetComponentInParent<Canvas>();
        Debug.Log(string.Format("screen={0}x{1} screen.safe={2} mysafe={3},{4},{5},{6} canvasScale={7}", Screen.width,
            Screen.height, Screen.safeArea, safeArea.xMin, safeArea.yMin, safeArea.xMax, safeArea.yMax, canvas.scaleFactor));
        rectTransform.offsetMin = new Vector2(safeArea.xMin / canvas.scaleFactor, safeArea.yMin / canvas.scaleFactor);
        // Offsets are divided by scaleFactor. With width 2436, xMax 2304 and scale 2, the right
        // offset is -(2436-2304)/2 = -66.
        rectTransform.offsetMax = new Vector2(-(Screen.width - safeArea.xMax) / canvas.scaleFactor, -(Screen.height - safeArea.yMax) / canvas.scaleFactor);
    }

    // Use it in Editor to test with various iPhoneX safe area
    void TestApply()
    {
        const float IPHONE_X_WIDTH = 2436;
        const float IPHONE_X_HEIGHT = 1125;
        const float IPHONE_X_X = 132;
        const float IPHONE_X_Y = 72;
        const float IPHONE_X_WIDTH2 = 2172;
        const float IPHONE_X_HEIGHT2 = 1053;

        // The fixed rect is stretched to the current screen. At width 1218, widthScale is 0.5, so
        // x becomes 66.
        float widthScale = (float)Screen.width / IPHONE_X_WIDTH;
        float heightScale = (float)Screen.height / IPHONE_X_HEIGHT;

        Rect safeArea =
            new Rect(IPHONE_X_X * widthScale,
                     IPHONE_X_Y * heightScale,
                     IPHONE_X_WIDTH2 * widthScale,
                     IPHONE_X_HEIGHT2 * heightScale);

        Apply(safeArea);
    }

    /// <summary>
    /// Unity also calls a method named Reset when the component is added or reset in the editor.
    /// </summary>
    public void Reset()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }
}
