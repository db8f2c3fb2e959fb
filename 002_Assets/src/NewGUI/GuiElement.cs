/*
 * Base for the GUI components: resolves an element's rect from fractional locations, can nest
 * inside parent elements, and sets the shared GUI state before drawing. BaseDraw sets depth,
 * colour and a uniform scale matrix derived from screen height over GuiScaleH. It then converts
 * the resolved fractions into reference units for the caller to draw in. Parents can reposition
 * children by overriding LayoutRect. SetGuiDepth shifts depth across a whole object tree.
 */
using UnityEngine;

public class GuiElement : MonoBehaviour {
    public Rect location = new Rect(0, 0, .2f, .2f);
    public int guiDepth = 10;
    public int GuiScaleH = 768;
    public Color GuiColor = Color.white;
    public bool ControlEnabled = true;
    public GUISkin skin;

    public bool DrawBounds = false;

    public bool scaleFromParent = false;
    public bool fixAspectHeight = false;
    public float aspectWidthRatio = 1f;

    /// <summary>
    /// The same fractional rect BaseDraw resolves, before conversion to reference units.
    /// </summary>
    public Rect ParentScaledLocation {
        get {
            Rect r = new Rect(0f, 0f, 1f, 1f);
            ScaleRectParent(ref r, this);
            return r;
        }
    }

    /// <summary>
    /// Looks only at the immediate parent transform, and returns null when that object has no
    /// GuiElement.
    /// </summary>
    public GuiElement ParentElement {
        get {
            Transform pGui = this.gameObject.transform.parent;
            if (pGui == null)
                return null;
            else
                return pGui.gameObject.GetComponent<GuiElement>();
        }
    }
    
    // When we want to display a GUI control, we need to know how big the parent
    // is.
    // Then we can scale this control to fit within the parent.
    // This is important for menu screens.
    void ScaleRectParent(ref Rect r, GuiElement thise) {
        // Parents are resolved first into r, and then this element's rect is mapped into them. The
        // climb continues only while each element has scaleFromParent set. Parent (0.5,0,0.5,1)
        // with child (0.1,0.2,0.5,0.5) gives (0.55,0.2,0.25,0.5).
        if (thise.scaleFromParent) {
            GuiElement pGui = thise.ParentElement;
            if (pGui != null) {
                ScaleRectParent(ref r, pGui);
            }
        }

        Rect lr = thise.location;
        GuiElement parentGui = thise.ParentElement;
        if (parentGui != null) {
            // A parent's LayoutRect replaces the child's own location even when scaleFromParent is
            // false.
            lr = parentGui.LayoutRect(thise);
        }

        r.x = (lr.x * r.width) + r.x;
        r.y = (lr.y * r.height) + r.y;
        r.width = lr.width * r.width;
        r.height = lr.height * r.height;
    }

    /// <summary>
    /// The default returns the child's location unchanged. Subclasses override it to lay out their
    /// children.
    /// </summary>
    public virtual Rect LayoutRect(GuiElement target) {
        return target.location;
    }

    /// <summary>
    /// Callers must call this before drawing, because it sets GUI.depth, GUI.matrix and GUI.color
    /// for the calls that follow.
    /// </summary>
    public Rect BaseDraw() {
        GUI.depth = guiDepth;
        float i = (float)Screen.height / GuiScaleH;
        Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity,
                                        new Vector3(i, i, 1.0f));
        GUI.matrix = m;
        GUI.color = GuiColor;

        Rect xr = new Rect(0, 0, 1f, 1f);

        ScaleRectParent(ref xr, this);
        // X and width are divided by the scale, so after the matrix they span real screen pixels.
        // Y and height use GuiScaleH directly. On a 2048x1536 screen with GuiScaleH 768 (scale 2),
        // a width of 0.5 becomes 512 units, drawn as 1024 pixels.
        xr.x = xr.x * Screen.width / i;
        xr.y = xr.y * GuiScaleH;
        xr.width = xr.width * Screen.width / i;
        xr.height = xr.height * GuiScaleH;

        // Debug outline: a 1x1 white texture is created and destroyed on every call to fill the
        // rect, tinted by GuiColor.
        if (DrawBounds) {
            Texture2D blankTexture = new Texture2D(1, 1);
            blankTexture.SetPixel(0, 0, Color.white);
            blankTexture.Apply();
            GUIStyle wgs = new GUIStyle();
            wgs.normal.background = blankTexture;
            GUI.Box(xr, string.Empty, wgs);
            Destroy(blankTexture);
        }

        // Fits a centred rect with width/height ratio aspectWidthRatio. For 400x100 at ratio 2,
        // the width becomes 200 and x moves by 100. For 100x100, the height becomes 50 and y moves
        // by 25.
        if (fixAspectHeight) {
            float w = aspectWidthRatio * xr.height;
            if (w > xr.width) {
                float h = xr.width / aspectWidthRatio;
                xr = new Rect(xr.x, xr.y + (xr.height - h) / 2, xr.width, h);
            } else {
                xr = new Rect(xr.x + (xr.width - w) / 2, xr.y, w, xr.height);
            }
        }

        return xr;
    }

    /// <summary>
    /// Applies the same difference to every GuiElement on this object and its descendants, so their
    /// depths keep their relative order.
    /// </summary>
    public void SetGuiDepth(int d) {
        DeltaGuiDepth(this.gameObject, d - guiDepth);
    }
    void DeltaGuiDepth(GameObject e, int delta) {
        GuiElement[] comps = e.GetComponents<GuiElement>();
        foreach (GuiElement gObj in comps) {
            gObj.guiDepth += delta;
        }
        for (int i = 0; i < e.transform.childCount; i++) {
            DeltaGuiDepth(e.transform.GetChild(i).gameObject, delta);
        }
    }
}
