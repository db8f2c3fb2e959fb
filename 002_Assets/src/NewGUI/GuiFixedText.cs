/*
 * Draws a fixed text string, optionally over a background texture, at a screen-fraction position
 * or at the screen projection of the parent's position. Font size, box size and text offsets scale
 * by screen height over GuiScaleH. Integer values are shown by assigning TargetValue or calling
 * ResetValue, which only convert the number to Text.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiFixedText : MonoBehaviour {

    public int GuiScaleH = 768;
    public Rect Location;
    public GUIStyle Style;
    public int FontSize = 0;
    public bool LocationRelativeToParent = false;

    // <summary> Add text alignment.
    public GuiFixedTextAlignEnum TextAlign = GuiFixedTextAlignEnum.Left;
    // <summary> Background image drawn behind the text.
    public Texture2D BackgroundImage = null;
    // <summary> Add text offset.
    public Vector2 TextOffset = new Vector2(0.0f, 0.0f);

    public void ResetValue(int v) {
        this.TargetValue = v;
    }

    public int TargetValue {
        set {
            this.Text = value.ToString();
        }
    }
    public string Text = string.Empty;

    void OnGUI() {
        // Scale from reference units to pixels. Location x and y are screen fractions, while
        // width, height, font size and TextOffset are in reference units.
        float i = (float)Screen.height / GuiScaleH;
        GUIStyle gs = new GUIStyle(Style);
        gs.fontSize = (int)(FontSize * i);

        Rect r;
        if (LocationRelativeToParent) {
            Vector3 pP = this.gameObject.transform.parent.position;
            // The local position is added as a plain world offset to the parent's position,
            // without the parent's rotation or scale. This needs a parent and a main camera.
            Vector3 r3 = Camera.main.WorldToScreenPoint(pP + this.transform.localPosition);
            r = new Rect(r3.x, r3.y, i * Location.width, i * Location.height);
        } else {
            r = new Rect(Location.x * Screen.width, Location.y * Screen.height, i * Location.width, i * Location.height);
        }

        if (BackgroundImage != null) {
            // The background uses the unscaled rect and the default label style, not gs.
            GUI.Label(r, BackgroundImage);
        }

        if (Text.Length > 0) {
            // Custom Rect for text offsetting
            Rect r2 = new Rect(r);

            // Alignment 
            if (TextAlign == GuiFixedTextAlignEnum.Right) {
                // Right moves the label's left edge to the box's right edge. Center shifts by half
                // the box width minus half the measured text width.
                r2.x = r2.x + i * Location.width;
            } else if (TextAlign == GuiFixedTextAlignEnum.Center) {
                Vector2 textSize = gs.CalcSize(new GUIContent(Text));
                r2.x = r2.x + (i * Location.width / 2) - (textSize.x / 2);
            }

            // Offset
            r2.x += TextOffset.x * i;
            r2.y += TextOffset.y * i;

            GUI.Label(r2, Text, gs);
        }
    }
}
