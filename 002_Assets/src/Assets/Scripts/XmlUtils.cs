/*
 * Reads XML attributes with a fallback: a null node or a missing attribute yields the caller's
 * default.
 */
using System.Xml;

public static class XmlUtils
{
    public static string GetXmlAttr(XmlNode node, string attr, string def)
    {
        if (node == null)
        {
            return def;
        }
        if (node.Attributes[attr] != null)
        {
            return node.Attributes[attr].Value;
        }
        return def;
    }

    public static int GetIntAttr(XmlNode node, string attr, int def)
    {
        string v = GetXmlAttr(node, attr, null);
        // The default covers only absence; a present but non-numeric value such as attr="" makes
        // int.Parse throw.
        return v == null ? def : int.Parse(v);
    }
}
