/*
 * Reads an expansion purchase description from XML. BuyExpansionInfo takes store identifiers, URLs
 * and a price from attributes of the root BuyExpansionInfo element, and builds one
 * BuyExpansionInfoAd per child "ad" element. The XmlSerializer attributes name the same fields,
 * but both constructors read the nodes by hand through XmlUtils.GetXmlAttr, passing an empty
 * string as each default.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

public class BuyExpansionInfoAd {
	[XmlAttribute("graphic")]
	public string graphic;

	[XmlAttribute("header")]
	public string header;

	[XmlAttribute("text1")]
	public string text1;

	[XmlAttribute("text2")]
	public string text2;

	/// <summary>
	/// Stays null when the attribute is absent or empty, so callers can tell "not given" apart from
	/// any number.
	/// </summary>
	[XmlAttribute("aspectratio")]
	public float? aspectratio;
		
	public BuyExpansionInfoAd(XmlNode node) {
		this.graphic = XmlUtils.GetXmlAttr (node, "graphic", string.Empty);
		this.header = XmlUtils.GetXmlAttr (node, "header", string.Empty);
		this.text1 = XmlUtils.GetXmlAttr (node, "text1", string.Empty);
		this.text2 = XmlUtils.GetXmlAttr (node, "text2", string.Empty);
		string aspectRatio = XmlUtils.GetXmlAttr (node, "aspectratio", string.Empty);
		if (!string.IsNullOrEmpty (aspectRatio)) {
			this.aspectratio = FloatParse (aspectRatio);
		}
	}

	/// <summary>
	/// Uses the invariant culture, so "1.5" parses the same on every locale. Thousands separators
	/// are allowed, so "1,500" gives 1500. Exponents are not allowed, and bad text throws
	/// FormatException.
	/// </summary>
	public static float FloatParse(string f) {
		return float.Parse (f, 
			NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowTrailingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands, 
			CultureInfo.InvariantCulture);
	}
}

[XmlRoot("BuyExpansionInfo")]
public class BuyExpansionInfo
{
	[XmlAttribute("title")]
	public string title;

	[XmlAttribute("railsPurchase")]
	public string railsPurchase;

	[XmlAttribute("iosSku")]
	public string iosSku;

	[XmlAttribute("macSku")]
	public string macSku;

	[XmlAttribute("androidSku")]
	public string androidSku;

	[XmlAttribute("paypalUrl")]
	public string paypalUrl;

	[XmlAttribute("steamAppId")]
	public string steamAppId;

	[XmlAttribute("steamUrl")]
	public string steamUrl;

	[XmlAttribute("paypalPrice")]
	public string paypalPrice;

	[XmlElement("ad")]
	public BuyExpansionInfoAd[] ads;

	public BuyExpansionInfo (string xmlText)
	{
		XmlDocument parser = new XmlDocument ();
		// A null resolver keeps LoadXml from fetching any external DTD or entity.
		parser.XmlResolver = null;
		parser.LoadXml (xmlText);
		parser.Normalize ();
		XmlNode infoNode = parser.SelectSingleNode ("BuyExpansionInfo");
		this.title = XmlUtils.GetXmlAttr (infoNode, "title", string.Empty);
		this.railsPurchase = XmlUtils.GetXmlAttr (infoNode, "railsPurchase", string.Empty);
		this.iosSku = XmlUtils.GetXmlAttr (infoNode, "iosSku", string.Empty);
		this.macSku = XmlUtils.GetXmlAttr (infoNode, "macSku", string.Empty);
		this.androidSku = XmlUtils.GetXmlAttr (infoNode, "androidSku", string.Empty);
		this.paypalUrl = XmlUtils.GetXmlAttr (infoNode, "paypalUrl", string.Empty);
		this.steamAppId = XmlUtils.GetXmlAttr (infoNode, "steamAppId", string.Empty);
		this.steamUrl = XmlUtils.GetXmlAttr (infoNode, "steamUrl", string.Empty);
		this.paypalPrice = XmlUtils.GetXmlAttr (infoNode, "paypalPrice", string.Empty);

		List<BuyExpansionInfoAd> adList = new List<BuyExpansionInfoAd>();
		// Ads keep document order; with no "ad" children the array is empty, not null.
		foreach (XmlNode ad in infoNode.SelectNodes("ad")) {
			adList.Add (new BuyExpansionInfoAd(ad));
		}
		this.ads = adList.ToArray ();
	}
}
