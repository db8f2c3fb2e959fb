using System;
using System.Collections;
using System.Xml;
using com.belvaro;
using UnityEngine;

namespace qualenia.uxml
{
    // A screen whose content is a page the server writes in XML: it loads the page, tells who listens
    // (the reply's headers may send the player on), and builds an object for each element, made from the
    // prefab named as the element where there is one, that the custom processors beside it fill in.
    public class UxmlBrowser : MonoBehaviour
    {
        public WwwCall pageCall;
        public GameObject[] elementPrefabs;
        public Transform content;

        public event Action<WWW> WwwLoaded;

        void OnEnable()
        {
            RefreshUrl();
        }

        public void RefreshUrl()
        {
            StartCoroutine(Load(new WWW(pageCall.BuildUrl())));
        }

        IEnumerator Load(WWW www)
        {
            yield return www;
            if (WwwLoaded != null)
            {
                WwwLoaded(www);
            }
            if (!string.IsNullOrEmpty(www.error))
            {
                QualeniaLogger.LogWarning("[UxmlBrowser] " + www.error);
                yield break;
            }
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(www.text);
            }
            catch (XmlException ex)
            {
                QualeniaLogger.LogWarning("[UxmlBrowser] not a page: " + ex.Message);
                yield break;
            }
            var parent = content != null ? content : transform;
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
            Build(new UxmlContext { browser = this }, parent, doc.DocumentElement);
        }

        void Build(UxmlContext ctx, Transform parent, XmlElement xe)
        {
            var prefab = Array.Find(elementPrefabs, p => p != null && p.name == xe.Name);
            var go = prefab != null ? Instantiate(prefab) : new GameObject();
            go.name = Uxml.GetAttr(xe, "name") ?? xe.Name;
            go.transform.SetParent(parent, false);
            foreach (var processor in GetComponents<UxmlCustomProcessor>())
            {
                processor.ProcessElement(ctx, go, xe);
            }
            foreach (XmlNode child in xe.ChildNodes)
            {
                if (child is XmlElement)
                {
                    Build(ctx, go.transform, (XmlElement)child);
                }
            }
        }
    }
}
