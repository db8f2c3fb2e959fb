/*
 * On start, writes "Ver. " plus the current version string into the Text, e.g. "Ver. 1.2.3.a1b2".
 */
using UnityEngine;
using UnityEngine.UI;

namespace qualenia.diag {
    public class QualeniaVersionNumberDisplay : MonoBehaviour {

        public Text text;

        // Use this for initialization
        void Start () {
            text.text = "Ver. " + QualeniaVersionNumber.Instance.ToString();
        }
    }
}
