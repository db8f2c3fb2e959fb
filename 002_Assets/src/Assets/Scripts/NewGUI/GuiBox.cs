/*
 * Draws a box showing text, placed at the rect from BaseDraw and styled by the skin style named
 * guiStyleName.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiBox : GuiElement {

    public string text;
    public string guiStyleName = "box";

    void Start() {
    }

    void OnGUI() {
        Rect r = BaseDraw();
        GUI.Box(r, text, skin.GetStyle(guiStyleName));
    }
}
