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
		parser.XmlResolver = null;
		parser.LoadXml (xmlText);
		parser.Normalize ();
		XmlNode stuff = parser.SelectSingleNode ("BuyExpansionInfo");
		this.title = XmlUtils.GetXmlAttr (stuff, "title", string.Empty);
		this.railsPurchase = XmlUtils.GetXmlAttr (stuff, "railsPurchase", string.Empty);
		this.iosSku = XmlUtils.GetXmlAttr (stuff, "iosSku", string.Empty);
		this.macSku = XmlUtils.GetXmlAttr (stuff, "macSku", string.Empty);
		this.androidSku = XmlUtils.GetXmlAttr (stuff, "androidSku", string.Empty);
		this.paypalUrl = XmlUtils.GetXmlAttr (stuff, "paypalUrl", string.Empty);
		this.steamAppId = XmlUtils.GetXmlAttr (stuff, "steamAppId", string.Empty);
		this.steamUrl = XmlUtils.GetXmlAttr (stuff, "steamUrl", string.Empty);
		this.paypalPrice = XmlUtils.GetXmlAttr (stuff, "paypalPrice", string.Empty);

		List<BuyExpansionInfoAd> v = new List<BuyExpansionInfoAd>();
		foreach (XmlNode ad in stuff.SelectNodes("ad")) {
			v.Add (new BuyExpansionInfoAd(ad));
		}
		this.ads = v.ToArray ();
	}
}
