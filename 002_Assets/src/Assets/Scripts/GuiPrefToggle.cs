/*
 * Draws a toggle whose checked state is read from PlayerPrefs on every GUI pass. When the user
 * changes it, the new value is written back and a target object is notified by SendMessage.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiPrefToggle : GuiElement
{
    public string text;
    public string styleName = "toggle";
    public string prefName;
    public bool prefDefaultValue = false;
    public bool OnMobile = true;
    public bool SetPrefWhenChanged = true;
    public GameObject target;
    public string targetMessage;

    bool GetProp()
    {
        // A stored value above zero counts as on; a missing key falls back to prefDefaultValue.
        return PlayerPrefs.GetInt(prefName, prefDefaultValue ? 1 : 0) > 0;
    }

    void SetProp(bool v)
    {
        if (!string.IsNullOrEmpty(prefName) && SetPrefWhenChanged)
        {
            PlayerPrefs.SetInt(prefName, v ? 1 : 0);
            PlayerPrefs.Save();
        }
        
        if (target != null)
        {
            target.SendMessage(targetMessage);
        }
    }

    void OnGUI()
    {
        if (!OnMobile && AppUtils.IsMobile)
        {
            return;
        }
        
        Rect rect = BaseDraw();
        
        // The shown value is re-read every pass, so a click only sticks visually when SetProp
        // actually writes the pref.
        bool oldValue = GetProp();
        bool newValue = GUI.Toggle(rect, oldValue, text, skin.GetStyle(styleName));

        if (newValue != oldValue && ControlEnabled)
        {
            SetProp(newValue);
        }
    }
}
