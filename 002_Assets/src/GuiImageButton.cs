/*
 * An image-only button whose hover look is either a supplied texture or a tinted copy of the base
 * image built in Start. Each OnGUI builds a style from these two textures and draws a textless
 * button at the rect from BaseDraw. While ControlEnabled is set, a click plays the click sound and
 * sends targetMessage to target.
 */
using UnityEngine;
using com.belvaro;

[ExecuteInEditMode]
public class GuiImageButton : GuiElement {

    public Texture2D image;
    public GameObject target;
    public string targetMessage;
    public string targetParam = string.Empty;
    public bool fixHeight = false;

    public Color HoverTint = Color.cyan;
    public Texture2D HoverImage = null;
    Texture2D mHoverImage;

    /// <summary>
    /// Adds the tint, scaled by its own alpha, to every pixel that is not fully transparent,
    /// including the alpha channel. A pixel (0.2,0.4,0.6,1) with opaque cyan becomes
    /// (0.2,1.4,1.6,2), which saturates to (0.2,1,1,1) in ARGB32. The source texture must be
    /// readable for GetPixels.
    /// </summary>
    Texture2D CreateImageFromTint(Texture2D src, Color tint) {
        Color[] data = src.GetPixels();
        for (int i = 0; i < data.Length; i++) {
            if (data[i].a == 0)
                continue;
            data[i] += tint.a * tint;
        }
        Texture2D n = new Texture2D(src.width, src.height, TextureFormat.ARGB32, true);
        n.filterMode = src.filterMode;
        n.anisoLevel = src.anisoLevel;
        n.SetPixels(data);
        // Builds the mipmaps and drops the CPU-side copy, so this generated texture cannot be read
        // again.
        n.Apply(true, true);
        return n;
    }

    /// <summary>
    /// An explicit HoverImage takes priority, and only without one is a tinted copy generated. Call
    /// this again after changing image or HoverTint.
    /// </summary>
    public void ApplyImage() {
        if (HoverImage != null) {
            mHoverImage = HoverImage;
        } else {
            mHoverImage = CreateImageFromTint(image, HoverTint);
        }
    }
    public void Start() {
        if (image != null)
            ApplyImage();
    }

    virtual protected void HandleButtonClick() {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);

        if (targetParam.Trim().Length > 0)
            target.SendMessage(targetMessage, targetParam);
        else
            target.SendMessage(targetMessage);
    }

    void OnGUI() {
        // A fresh style each frame, with the base image as the normal background and the hover
        // texture as the hover background.
        GUIStyle buttonStyle = new GUIStyle();
        buttonStyle.normal.background = image;
        buttonStyle.hover.background = mHoverImage;
        
        Rect r = BaseDraw();
        if (GUI.Button(r, string.Empty, buttonStyle) && ControlEnabled)
            HandleButtonClick();
    }
}
