/*
 * A radio group over GuiButtons. Select gives one button the selected style and the rest the
 * deselected style, saves the index in PlayerPrefs when PrefName is set, and raises OnClick. Start
 * restores the saved index or selects index 0.
 */
using com.belvaro;
using UnityEngine;
using UnityEngine.Events;

public class RadioButtonScript : GuiElement
{
    public GuiButton[] radios;
    public UnityEvent OnClick;
    public int SelectedIndex = 0;
    public string PrefName;
    public string selectedStyle = "button_selected";
    public string deselectedStyle = "button_deselected";

    public void Start()
    {
        if (!string.IsNullOrEmpty(PrefName))
        {
            // GetInt returns 0 when the key is absent, so the first run selects index 0.
            int setting = PlayerPrefs.GetInt(PrefName);
            Select(setting.ToString());
        }
        else
        {
            Select("0");
        }
    }

    public void Select(string idxstr)
    {
        // The index arrives as a string; a value outside the radios array leaves every button
        // deselected.
        int idx = System.Convert.ToInt32(idxstr);
        SelectedIndex = idx;
        for (int i = 0; i < radios.Length; i++)
        {
            if (i == idx)
            {
                radios[i].guiStyleName = selectedStyle;
            }
            else
            {
                radios[i].guiStyleName = deselectedStyle;
            }
        }

        if (!string.IsNullOrEmpty(PrefName))
        {
            PlayerPrefs.SetInt(PrefName, SelectedIndex);
            PlayerPrefs.Save();
        }

        // OnClick fires on Start as well as on user selections.
        OnClick.Invoke();
    }
}
