/*
 * Reads XML into objects: SetAttributesFromXml walks an object's fields and fills each one marked
 * [FromXml] from the same-named attribute, turning the text into the field's type through
 * ParseValue; the other helpers find child elements and read attributes as text, int or bool.
 * Absent required pieces raise XmlException, and unparsable values raise XmlException or the
 * parser's own exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Qualenia.Xml
{
    public static class XmlExtensions
    {
        // Fills each [FromXml] field of obj from the element's attribute of the field's name.
        public static void SetAttributesFromXml(this object obj, XmlElement e)
        {
            // Walking up BaseType with DeclaredOnly visits each class's own fields once, so
            // private [FromXml] fields of base classes are filled too.
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attr = field.GetCustomAttribute<FromXmlAttribute>();
                    if (attr == null)
                        continue;
                    var text = e.GetStringAttribute(field.Name, null);
                    if (text == null)
                    {
                        // An absent optional attribute leaves the field at its initializer, e.g.
                        // ChoiceEvaluatorItem.Index stays -1.
                        if (attr.IsRequired)
                            throw new XmlException("Element " + e.Name + ": missing attribute " + field.Name);
                        continue;
                    }
                    try
                    {
                        field.SetValue(obj, ParseValue(field.FieldType, text));
                    }
                    catch (Exception ex)
                    {
                        // Any parse failure is rethrown with element, attribute and text in the
                        // message, keeping the original as the inner exception.
                        throw new XmlException("Element " + e.Name + ": attribute " + field.Name + "=\"" + text + "\": " + ex.Message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Tries in order: string as is, arrays split on commas, enums by name ignoring case, bool,
        /// a public static Parse(string) on non-primitive types such as CardAbilityString, and last
        /// Convert.ChangeType with the invariant culture.
        /// </summary>
        static object ParseValue(Type type, string text)
        {
            if (type == typeof(string))
                return text;
            if (type.IsArray)
            {
                // Each comma part is trimmed and parsed as the element type: for an int[] field,
                // "3, 5" gives parts "3" and " 5", then 3 and 5.
                var parts = text.Split(',');
                var arr = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++)
                    arr.SetValue(ParseValue(type.GetElementType(), parts[i].Trim()), i);
                return arr;
            }
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(bool))
                return bool.Parse(text);
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            // Primitives are excluded here, so int and float go through ChangeType with the
            // invariant culture rather than through their own Parse.
            if (parse != null && !type.IsPrimitive)
                return parse.Invoke(null, new object[] { text });
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only element children; text, comment and other nodes are skipped.
        /// </summary>
        public static IEnumerable<XmlElement> GetElements(this XmlNode node)
        {
            return node.ChildNodes.OfType<XmlElement>();
        }

        public static IEnumerable<XmlElement> GetElements(this XmlNode node, string name)
        {
            // Exact, case-sensitive match on the node's Name.
            return node.GetElements().Where(e => e.Name == name);
        }

        public static XmlElement GetChildElement(this XmlNode node, string name)
        {
            return node.GetElements(name).FirstOrDefault();
        }

        public static XmlElement GetRequiredElement(this XmlNode node, string name)
        {
            var e = node.GetChildElement(name);
            if (e == null)
                throw new XmlException("Element " + node.Name + ": missing element " + name);
            return e;
        }

        public static bool HasElement(this XmlNode node, string name)
        {
            return node.GetChildElement(name) != null;
        }

        public static XmlElement LastChildElement(this XmlNode node)
        {
            return node.GetElements().LastOrDefault();
        }

        public static string GetStringAttribute(this XmlNode node, string name, string def = null)
        {
            // Nodes with no attribute collection give def rather than throwing.
            var attr = node.Attributes == null ? null : node.Attributes[name];
            return attr == null ? def : attr.Value;
        }

        public static string GetRequiredAttribute(this XmlNode node, string name)
        {
            var value = node.GetStringAttribute(name);
            if (value == null)
                throw new XmlException("Element " + node.Name + ": missing attribute " + name);
            return value;
        }

        public static int GetIntAttribute(this XmlNode node, string name)
        {
            return int.Parse(node.GetRequiredAttribute(name), CultureInfo.InvariantCulture);
        }

        public static int GetIntAttribute(this XmlNode node, string name, int def)
        {
            var value = node.GetStringAttribute(name);
            // def is used only when the attribute is absent; a present value that is not an
            // integer throws FormatException.
            return value == null ? def : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool GetBoolAttribute(this XmlNode node, string name, bool def)
        {
            var value = node.GetStringAttribute(name);
            return value == null ? def : bool.Parse(value);
        }
    }
}
