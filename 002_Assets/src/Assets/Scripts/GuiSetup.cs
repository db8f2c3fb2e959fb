/*
 * Helpers for resolution-independent IMGUI. Setup scales GUI.matrix so the screen height spans 768
 * GUI units, and EndSetup restores the saved matrix, so the two calls must be paired. The static
 * helpers build styles and rects in either screen pixels or those scaled units.
 */
using UnityEngine;

public class GuiSetup
{
    private Matrix4x4 mOrigMatrix;
    
    public static float Scale()
    {
        // At 1080 pixels tall this gives 1.40625.
        return Screen.height / 768.0f;
    }

    public GuiSetup Setup()
    {
        mOrigMatrix = GUI.matrix;
        Vector3 scalingVector = new Vector3();
        scalingVector.x = Scale();
        scalingVector.y = scalingVector.x;
        scalingVector.z = 1;
        GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity,
            scalingVector);
        return this;
    }

    public void EndSetup()
    {
        GUI.matrix = mOrigMatrix;
    }

    public static GUIStyle ScaleStyle(GUIStyle style, int fontSize)
    {
        GUIStyle newStyle = new GUIStyle(style);
        // A font size of 24 on a 1080-pixel screen becomes (int)(24 * 1.40625) = 33.
        newStyle.fontSize = (int)(fontSize * Scale());
        return newStyle;
    }

    public static Rect ScaledRect(float x, float y, float w, float h)
    {
        return new Rect(x * Screen.width, y * Screen.height, w * Screen.width, h * Screen.height);
    }

    public static Rect ScaledRect(Rect r)
    {
        return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
    }

    public static Rect CenterRect(float width, float height)
    {
        // Sizes of 1 or less are read as fractions: on 1920x1080, CenterRect(0.5, 0.5) gives a
        // 682.67 by 384 rect at 341.33, 192 in scaled units.
        if ((width <= 1) && (height <= 1))
        {
            width = (width * Screen.width) / Scale();
            height *= 768;
        }

        return new Rect((Screen.width / Scale() - width) / 2, (768 - height) / 2, width, height);
    }

    public static Rect BottomLeft(float width, float height)
    {
        return new Rect(0, 768 - height, width, height);
    }

    public static Rect BottomRight(float width, float height)
    {
        return new Rect(Screen.width / Scale() - width, 768 - height, width, height);
    }
}
