/*
 * Binds a toggle to a bool property on a target component via reflection. The value is read once
 * in Start, and each user change is written back through the property setter. Outside play mode it
 * just draws a checked toggle.
 */
using System;
using com.belvaro;
using UnityEngine;
using Random = System.Random;

[ExecuteInEditMode]
public class GuiToggle : GuiElement
{
    public string text;
    private bool mValue;
    public MonoBehaviour target;
    public string targetProp;

    bool GetPropValue()
    {
        if (Application.isPlaying)
        {
            if (target == null || string.IsNullOrEmpty(targetProp))
            {
                QualeniaLogger.LogError("No prop set for " + name);
                // Missing configuration logs an error and shows the toggle as on.
                return true;
            }

            // Convert.ToBoolean lets the property be any convertible type, such as an int where
            // nonzero is true.
            return Convert.ToBoolean(target.GetType().GetProperty(targetProp).GetValue(target, null));
        }
        else
        {
            return true;
        }
    }

    public void Start()
    {
        mValue = GetPropValue();
    }

    void OnGUI()
    {
        Rect rect = BaseDraw();

        if (Application.isPlaying)
        {
            bool newValue = GUI.Toggle(rect, mValue, text, skin.toggle);

            if (newValue != mValue && ControlEnabled)
            {
                mValue = newValue;
                target.GetType().GetProperty(targetProp).SetValue(target, newValue, null);
            }
        }
        else
        {
            GUI.Toggle(rect, true, text, skin.toggle);
        }
    }


}
