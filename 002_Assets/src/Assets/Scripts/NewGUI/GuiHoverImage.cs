/*
 * Draws a texture in the rect from BaseDraw and swaps to hoverTexture while the mouse position
 * lies inside that rect. Drawing uses either explicit texture coordinates or a ScaleMode, with
 * optional rotation about the screen centre.
 */
using UnityEngine;
using com.belvaro;

[ExecuteInEditMode]
public class GuiHoverImage : GuiElement {

    public Texture texture;
    public Texture hoverTexture;
    public bool useTexCoords = false;
    public float rotation = 0f;
    public ScaleMode scaleMode = ScaleMode.ScaleToFit;
    public bool alphaBlend = true;
    public Rect texCoords = new Rect(0f, 0f, 1f, 1f);

    void OnGUI() {
        Rect r = BaseDraw();
        if (texture == null)
            return;

        if (rotation > 0) {
            // Only positive angles rotate, and the pivot is the screen centre rather than the
            // element's rect.
            GUIUtility.RotateAroundPivot(rotation, new Vector2(Screen.width / 2f, Screen.height / 2f));
        }

		// The hover test uses the same rect the texture is drawn in, so the swap happens exactly
		// over the drawn area.
		Texture t = r.Contains(Event.current.mousePosition) ? hoverTexture : texture;
		if (useTexCoords) {
			GUI.DrawTextureWithTexCoords(r, t, texCoords, alphaBlend);
		} else {
			GUI.DrawTexture(r, t, scaleMode, alphaBlend);
		}
    }
}
