/*
 * Edits a single-line text field limited to MaxLength characters, passing accepted edits through
 * an optional Filter delegate. In play mode, Start loads the initial text from the key named by
 * SavePref. The source is PlayerPrefs, or a static dictionary that lasts only for the running
 * session when tempPref is set. SavePrefs writes the text back the same way and must be called
 * explicitly.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GuiTextField : GuiElement
{
    public string text = string.Empty;
    public int MaxLength = 12;
    public string controlName = string.Empty;
    public bool tempPref = false;
    public string SavePref = string.Empty;
    public string DefaultPref = string.Empty;

    public delegate string GuiTextFieldFilter(GuiTextField field, string s);

    public GuiTextFieldFilter Filter;

    /// <summary>
    /// Being static, values are shared by every field using the same key and survive scene changes,
    /// but are never written to disk.
    /// </summary>
    private static Dictionary<string, string> TempPrefDict = new Dictionary<string, string>();

    void Start()
    {
        if (Application.isPlaying)
        {
            if (SavePref.Length > 0)
            {
                if (tempPref)
                {
                    string value = string.Empty;

                    if (TempPrefDict.TryGetValue(SavePref, out value))
                    {
                        text = value;
                    }
                }
                else
                {
                    text = PlayerPrefs.GetString(SavePref, DefaultPref);
                }
            }
        }
    }

    public void SavePrefs()
    {
        if (SavePref.Length > 0)
        {
            if (tempPref)
            {
                TempPrefDict[SavePref] = text;
            }
            else
            {
                PlayerPrefs.SetString(SavePref, text);
                PlayerPrefs.Save();
            }
        }
    }

    protected string FilterText(string s)
    {
        if (Filter != null)
        {
            return Filter(this, s);
        }

        return s;
    }

    void OnGUI()
    {
        Rect rect = BaseDraw();

        if (!string.IsNullOrEmpty(controlName))
        {
            GUI.SetNextControlName(controlName);
        }

        if (ControlEnabled)
        {
            string newText = GUI.TextField(rect, text, skin.textField);

            // An edit that would exceed MaxLength is dropped whole; the filter runs after the
            // length check, so its output is not re-measured.
            if (newText.Length <= MaxLength && newText != text)
            {
                text = FilterText(newText);
            }
        }
        else
        {
            // When disabled the field is still drawn, but any typed change is discarded.
            GUI.TextField(rect, text, skin.textField);
        }
    }
}
