/*
 * A masked text field laid out by GuiElement.BaseDraw that can load and save its text under the
 * key SavePref. Storage goes either to ObscuredPrefs or to a static in-memory dictionary, chosen
 * by tempPref. Start loads the value in play mode, while SavePrefs must be called explicitly to
 * store it. An empty SavePref turns off both loading and saving.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[ExecuteInEditMode]
public class GuiPasswordField : GuiElement {
    public string text = string.Empty;
    public int MaxLength = 12;
    public char maskChar = '*';
    public string SavePref = string.Empty;
    public bool tempPref = false; // save to an object/static that persists between map reloads (in particular, the login survey level)

    /// <summary>
    /// Static, so it is shared by every instance and outlives scene loads, keyed by SavePref.
    /// </summary>
    static Dictionary<string, string> TempPrefDict = new Dictionary<string,string>();

    void Start() {
        // Loading runs only in play mode, so running in the editor does not overwrite the text set
        // in the inspector.
        if (Application.isPlaying && SavePref.Length > 0) {
            if (tempPref) {
                string defText = string.Empty;
                // With no stored entry, text keeps its current value.
                if (TempPrefDict.TryGetValue(SavePref, out defText))
                    text = defText;
            } else
                text = ObscuredPrefs.GetString(SavePref);
        }
    }
    /// <summary>
    /// The only place values are written. Nothing saves automatically when the text changes.
    /// </summary>
    public void SavePrefs() {
        if (SavePref.Length > 0) {
            if (tempPref) {
                TempPrefDict[SavePref] = text;
            } else {
                ObscuredPrefs.SetString(SavePref, text);
                // Flushes stored preferences to disk right after the write, rather than waiting
                // for the application to quit.
                PlayerPrefs.Save();
            }
        }
    }
	void OnGUI() {
        Rect r = BaseDraw();
        // While disabled the field is still drawn, but its return value is dropped, so typing has
        // no effect.
        if (ControlEnabled)
            text = GUI.PasswordField(r, text, maskChar, MaxLength, this.skin.textField);
        else
            GUI.PasswordField(r, text, maskChar, MaxLength, this.skin.textField);
        
	}
}
