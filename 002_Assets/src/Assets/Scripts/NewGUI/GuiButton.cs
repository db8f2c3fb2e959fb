/*
 * Draws a clickable button using layout from GuiElement.BaseDraw and a style from the element's
 * skin. On a click, and only while ControlEnabled, it plays a sound and sends targetMessage to
 * target through SendMessage, with or without targetParam. Subclasses override HandleButtonClick
 * to change what a click does. CheckClick reads clicks on the same rect without drawing any style.
 */
using UnityEngine;
using com.belvaro;

[ExecuteInEditMode]
public class GuiButton : GuiElement {

    public string text;
    public Texture graphic;

    public GameObject target;
    public string targetMessage;
    public string targetParam = string.Empty;
    public SoundEffectName playSound = SoundEffectName.Click;

    public int overrideFontSize = 0;
    public bool overrideAlignment = false;
    public TextAnchor newAlignment;
    
    public string guiStyleName = "button";

    public bool fixHeight = false;

    /// <summary>
    /// Returns without a sound when no target or message is set. Otherwise it plays the sound and
    /// then sends the message.
    /// </summary>
    virtual protected void HandleButtonClick() {
        if (target == null || string.IsNullOrEmpty(targetMessage))
            return;

        SoundEffectsController.Instance.PlayEffect(playSound, true);

        // A parameter of only whitespace counts as none, and the message is then sent with no
        // argument.
        if (targetParam.Trim().Length > 0)
            target.SendMessage(targetMessage, targetParam);
        else
            target.SendMessage(targetMessage);
    }

    /// <summary>
    /// Uses the same rect as OnGUI but GUIStyle.none, so it tests for a click without drawing the
    /// button's look.
    /// </summary>
    public void CheckClick() {
        bool clicked;
        if (string.IsNullOrEmpty(text) && graphic != null)
            clicked = GUI.Button(BaseDraw(), graphic, GUIStyle.none);
        else
            clicked = GUI.Button(BaseDraw(), text, GUIStyle.none);

        // A click while ControlEnabled is false is still used up by GUI.Button, but nothing is
        // sent.
        if (clicked && ControlEnabled)
            HandleButtonClick();
    }

    public void OnGUI() {
        Rect r = BaseDraw();
        
        GUIStyle g;
        // The skin style is copied before the overrides so the shared skin style stays unchanged.
        // Without overrides, the skin style is used directly.
        if (this.overrideFontSize > 0 || this.overrideAlignment == true) {
            g = new GUIStyle(skin.GetStyle(guiStyleName));
            if (overrideFontSize > 0)
                g.fontSize = overrideFontSize;
            if (this.overrideAlignment == true)
                g.alignment = newAlignment;
        } else
            g = skin.GetStyle(guiStyleName);

        bool clicked;
        // The graphic is shown only when text is null or empty. Otherwise the text is shown, and
        // the graphic is ignored.
        if (string.IsNullOrEmpty(text) && graphic != null)
            clicked = GUI.Button(r, graphic, g);
        else
            clicked = GUI.Button(r, text, g);

        if (clicked && ControlEnabled)
            HandleButtonClick();
    }
}
