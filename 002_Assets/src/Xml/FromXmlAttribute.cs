using System;

namespace Qualenia.Xml
{
    // Marks a field that SetAttributesFromXml fills from the XML attribute of the same name.
    [AttributeUsage(AttributeTargets.Field)]
    public class FromXmlAttribute : Attribute
    {
        public bool IsRequired { get; set; }
    }
}
