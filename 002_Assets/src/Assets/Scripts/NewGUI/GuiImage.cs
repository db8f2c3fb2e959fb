/*
 * Draws a texture in the rect from GuiElement.BaseDraw, using either fixed texture coordinates or
 * a ScaleMode. Positive rotation turns the GUI around either the screen centre or the rect's own
 * centre. A 90 degree turn also swaps the rect's size so the image keeps its footprint.
 */
using UnityEngine;
using com.belvaro;

[ExecuteInEditMode]
public class GuiImage : GuiElement {
    public Texture texture;
    public bool useTexCoords = false;
    public float rotation = 0f;
    public bool rotateAroundCenter = false;
    public ScaleMode scaleMode = ScaleMode.ScaleToFit;
    public bool alphaBlend = true;
    public Rect texCoords = new Rect(0f, 0f, 1f, 1f);

    public void OnGUI() {
        Rect r = BaseDraw();
        if (texture == null)
            return;

        // Ratio of real screen height to the reference height, used to convert the rect centre
        // into pixel space for the pivot. With a 1536 pixel screen and GuiScaleH 768 it is 2, so a
        // centre at (100,50) becomes (200,100).
        var pixelScale = (float)Screen.height / GuiScaleH;
        if (rotation > 0) {
            if (!rotateAroundCenter) {
                GUIUtility.RotateAroundPivot(rotation, new Vector2(Screen.width / 2f, Screen.height / 2f));
            } else {
                Vector2 pivotPoint = new Vector2(r.x + (r.width / 2), r.y + (r.height / 2)) * pixelScale;
                GUIUtility.RotateAroundPivot(rotation, pivotPoint);
            }

            // fix the rotated size
            if (rotation == 90) {
                float t = r.width;
                r.width = r.height;
                r.height = t;
                r.x = ((r.height - r.width) / 2) + r.x;
                r.y = ((r.width - r.height) / 2) + r.y;
            }
        }

        if (useTexCoords) {
            GUI.DrawTextureWithTexCoords(r, texture, texCoords, alphaBlend);
        } else {
            GUI.DrawTexture(r, texture, scaleMode, alphaBlend);
        }
    }
}
