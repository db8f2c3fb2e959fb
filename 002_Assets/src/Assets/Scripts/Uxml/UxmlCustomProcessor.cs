using System.Xml;
using UnityEngine;

namespace qualenia.uxml
{
    // Beside a browser: fills in the object built for each element of its page.
    public abstract class UxmlCustomProcessor : MonoBehaviour
    {
        public abstract void ProcessElement(UxmlContext ctx, GameObject go, XmlElement xe);
    }
}
