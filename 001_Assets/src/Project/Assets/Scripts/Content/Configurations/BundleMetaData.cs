/*
 * Holds the list of asset bundle entries from an XML document whose root is AssetBundles and whose
 * children are Bundle elements. It reads the XML by hand through XmlDocument and writes it back
 * through XmlSerializer. Instance loads the AssetBundles text asset from Resources on first access
 * and keeps the parsed result for all later calls.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("AssetBundles"), Obfuscation(Exclude = true)]
public class BundleMetaData
{
    /// <summary>
    /// Filled on the first Instance read and never reset afterwards.
    /// </summary>
    private static BundleMetaData mInstance;

    public BundleMetaData()
    {
    }

    public BundleMetaData(IEnumerable<BundleMetaDataItem> items)
    {
        Items = items.ToArray();
    }

    [XmlElement("Bundle")]
    [UsedImplicitly]
    public BundleMetaDataItem[] Items { get; set; }

    public static BundleMetaData Parse(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        doc.Normalize();
        var bundles = new List<BundleMetaDataItem>();
        // If the root element is not AssetBundles, this is null and the result has an empty Items
        // array rather than an error.
        var root = doc.SelectSingleNode("AssetBundles");
        if (root != null)
        {
            foreach (XmlNode bundle in root.SelectNodes("Bundle"))
            {
                bundles.Add(new BundleMetaDataItem(bundle));
            }
        }

        return new BundleMetaData(bundles);
    }

    public static BundleMetaData Instance
    {
        get
        {
            if (mInstance == null)
            {
                var asset = Resources.Load("AssetBundles") as TextAsset;
                mInstance = Parse(asset.text);
            }

            return mInstance;
        }
    }

    public string Serialize()
    {
        var serializer = new XmlSerializer(typeof(BundleMetaData));
        using (var writer = new StringWriter())
        {
            serializer.Serialize(writer, this);
            return writer.ToString();
        }
    }
}
