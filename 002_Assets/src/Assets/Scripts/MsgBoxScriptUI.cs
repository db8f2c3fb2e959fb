/*
 * A message box that stays in the scene and is reused. Show sets the text and close callback and
 * activates the object. Close deactivates it and runs the callback, which the next Show replaces.
 */
using UnityEngine;
using System;
using TMPro;

public class MsgBoxScriptUI : MonoBehaviour
{
    public TextMeshProUGUI label;

    public void Show(string txt)
    {
        Show(txt, null);
    }

    public void Show(string txt, Action dlg)
    {
        Text = txt;
        OnCloseDelegate = dlg;
        gameObject.SetActive(true);
    }

    public string Text
    {
        set
        {
            label.text = value;
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        if (OnCloseDelegate != null)
        {
            OnCloseDelegate();
        }
    }
    public Action OnCloseDelegate;
}
