/*
 * Draws text at the rect from BaseDraw using a copy of a named skin style, with optional overrides
 * for font size, colour and alignment. It can shrink the font until the text fits, and draws a
 * drop shadow and then an outline before the main text, so each later pass covers the earlier
 * ones. The shadow and outline are done by drawing the same label many times at shifted positions.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiLabel : GuiElement {

    public string text;
    public bool OverrideFontColor = false;
    public Color OverrideColor = Color.white;
    public bool OverrideTextAnchor = false;
    public TextAnchor Alignment = TextAnchor.MiddleCenter;
    public int OverrideFontSize = 0;
    public string guiStyleName = "label";
    public int outlineSize = 0;
    public Color outlineColor;
    public bool AutoFontSize = false;

    public bool dropShadow = false;
    public int dropShadowOffsetX = 0;
    public int dropShadowOffsetY = 0;
    public Color dropShadowColor = Color.black;
    public float dropShadowSizeMultiplier = 1.0f;

    void Start () {
	}

    /// <summary>
    /// True when r is no taller and no wider than sz.
    /// </summary>
    bool IsContained(Rect r, Vector2 sz) {
        return !(r.height > sz.y || r.width > sz.x);
    }

    /// <summary>
    /// Draws a copy at every integer step from (0,0) to the offset, both ends included, which gives
    /// a solid smear rather than a single copy. Offsets (2,1) give x in 0..2 and y in 0..1, so six
    /// labels. A zero offset gives one copy at r. With a style fontSize of 0, the multiplier leaves
    /// the font at its default size.
    /// </summary>
    void DrawDropshadow(GUIStyle style, Rect r) {
        GUIStyle dropShadowStyle = new GUIStyle(style);
        dropShadowStyle.normal.textColor = dropShadowColor;
        dropShadowStyle.fontSize = (int)(style.fontSize * dropShadowSizeMultiplier);

        int xDir = dropShadowOffsetX > 0 ? 1 : -1;
        int yDir = dropShadowOffsetY > 0 ? 1 : -1;
        Rect rDropShadow = new Rect(r);

        for (int x = 0; x != dropShadowOffsetX + xDir; x += xDir) {
            for (int y = 0; y != dropShadowOffsetY + yDir; y += yDir) {
                rDropShadow.x = r.x + x;
                rDropShadow.y = r.y + y;
                GUI.Label(rDropShadow, text, dropShadowStyle);
            }
        }
    }
    
    public void OnGUI()
    {
        Rect r = BaseDraw();
        // Copying keeps the overrides from changing the shared skin style.
        GUIStyle g = new GUIStyle(skin.GetStyle(guiStyleName));
        // A value of 0 keeps the skin's font size.
        if (OverrideFontSize != 0)
            g.fontSize = OverrideFontSize;
        if (OverrideFontColor)
            g.normal.textColor = OverrideColor;
        if (OverrideTextAnchor)
            g.alignment = Alignment;

        if (AutoFontSize) {
            GUIContent gc = new GUIContent(text);
            // Lowers the size one step at a time until the wrapped text height fits r. The loop
            // runs while the size is at least 8, so it can end at 7. With a fontSize of 0 (the
            // skin default) it does not run.
            while ((g.CalcHeight(gc, r.width) > r.height) && (g.fontSize >= 8)) {
                g.fontSize--;
            } 
        }

        if (dropShadow) {
            DrawDropshadow(g, r);
        }

        if (outlineSize > 0) {
            GUIStyle nOutline = new GUIStyle(g);
            nOutline.normal.textColor = outlineColor;
            Rect nr = new Rect(r);
            // Eight copies at plus or minus outlineSize in each axis, with the centre skipped,
            // form the outline behind the main label.
            for (int xl = -1; xl <= 1; xl++) {
                for (int xy = -1; xy <= 1; xy++) {
                    if (xl == 0 && xy == 0)
                        continue;
                    nr.x = r.x + (xl * outlineSize);
                    nr.y = r.y + (xy * outlineSize);
                    GUI.Label(nr, text, nOutline);
                }
            }
        }

        GUI.Label(r, text, g);
    }
}
