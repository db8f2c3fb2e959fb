/*
 * Small helpers for building pages from XML. One runs an action only when the object has the
 * component; the other reads an attribute, giving null when it is absent.
 */
using System;
using System.Xml;
using UnityEngine;

namespace qualenia.uxml
{
    public static class Uxml
    {
        public static void WithComponent<T>(GameObject go, Action<T> action) where T : Component
        {
            var c = go.GetComponent<T>();
            if (c != null)
            {
                action(c);
            }
        }

        public static string GetAttr(XmlElement xe, string name)
        {
            return xe.HasAttribute(name) ? xe.GetAttribute(name) : null;
        }
    }
}
