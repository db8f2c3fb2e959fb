/*
 * Writes the current version, prefixed "Ver. ", into the linked Text on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualeniaVersionNumberDisplay : MonoBehaviour {
    public Text text;

    void Start() {
        text.text = "Ver. " + QualeniaVersionNumber.Instance.ToString();
    }
}
