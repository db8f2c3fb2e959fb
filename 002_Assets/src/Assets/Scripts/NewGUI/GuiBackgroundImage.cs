/*
 * Draws one texture across the whole screen so that it covers the screen without stretching,
 * cropping whichever axis overflows. It does nothing while no image is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiBackgroundImage : GuiElement {
    public Texture2D image;

    void OnGUI() {
        if (image == null)
            return;

        GUI.depth = guiDepth;
        GUI.color = GuiColor;

        Rect imageScreen = new Rect(0, 0, Screen.width, Screen.height);
        float sa = (float)Screen.width / (float)Screen.height;
        float ia = (float)image.width / (float)image.height;
        float r = sa / ia; // scale the image to cover the screen
        // Here r > 1 means the screen is wider than the image, so the full width is used and a
        // centred band of height th is taken. For a 1920x1080 screen and a 1024x1024 image,
        // sa=1.778, ia=1, r=1.778 and th=0.5625, so v runs from 0.219 to 0.781. Otherwise a
        // centred horizontal band of width r is taken.
        if (r > 1) {
            // center y
            float th = ia / sa;
            Rect texCoords = new Rect(0, (1 - th) / 2, 1, th);
            GUI.DrawTextureWithTexCoords(imageScreen, image, texCoords);
        } else {
            Rect texCoords = new Rect((1 - r) / 2, 0, r, 1);
            GUI.DrawTextureWithTexCoords(imageScreen, image, texCoords);
        }
    }
}
