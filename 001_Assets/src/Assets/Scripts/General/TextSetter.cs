/*
 * Writes one string to whichever of three text components are assigned, so callers such as
 * PrefabManager need not know the kind; unassigned ones are skipped.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextSetter : MonoBehaviour
{
    public Text unityText;
    public TextMeshProUGUI proText;
    public TextMeshPro proText3d;

    public string text
    {
        set { SetText(value); }
    }
    public void SetText(string text)
    {
        if (unityText != null)
        {
            unityText.text = text;
        }

        if (proText != null)
        {
            proText.text = text;
        }

        if (proText3d != null)
        {
            proText3d.text = text;
        }
    }
}
