/*
 * Defines tutorial items read from XML and the queue that serves them. Parse maps each child of
 * the root element to a class by capitalizing its first letter and appending TutorialScriptItem.
 * It then fills that object's FromXmlAttribute fields from the element's attributes. NextItem
 * hands items out in document order, removing each one.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Qualenia.Object;
using Qualenia.Xml;
using com.belvaro;

public class TutorialScriptItem
{
    [FromXmlAttribute]
    public string audioFile;
}

public class MessageTutorialScriptItem : TutorialScriptItem
{
	[FromXmlAttribute]
	public string text;
    [FromXmlAttribute]
    public MessageBoxInputPopupAnchor anchor;
}

public class HighlightTutorialScriptItem : TutorialScriptItem
{
	[FromXmlAttribute]
	public string target;
}

public class InputTutorialScriptItem : TutorialScriptItem
{
    [FromXmlAttribute]
    public string inputType;
    [FromXmlAttribute]
    public string card;
    [FromXmlAttribute]
    public CardLoc loc;
    [FromXmlAttribute]
    public string text;
	[FromXmlAttribute]
	public bool isEnemyCard;
    [FromXmlAttribute]
    public MessageBoxInputPopupAnchor anchor = MessageBoxInputPopupAnchor.RightAnchor;
};

public class TutorialScript
{
	private List<TutorialScriptItem> mItems = new List<TutorialScriptItem>();

	public static TutorialScript Parse(string xmldoc)
	{
		TutorialScript ret = new TutorialScript();

		var doc = new XmlDocument();
		doc.LoadXml(xmldoc);
        foreach (var item in doc.DocumentElement.GetElements())
        {
			// E.g. element "message" becomes "Message", which is then resolved to
			// MessageTutorialScriptItem.
			string name = item.Name.Substring(0, 1).ToUpper() + item.Name.Substring(1);
			var scriptItem = ObjectExtensions.CreateFromString<TutorialScriptItem>(name + "TutorialScriptItem");
			scriptItem.SetAttributesFromXml(item);
            if (scriptItem is InputTutorialScriptItem)
            {
                // Each input item's location is logged as it is parsed.
                QualeniaLogger.Log("loc=" + (scriptItem as InputTutorialScriptItem).loc);
            }
			ret.mItems.Add(scriptItem);
        }

		return ret;
	}

	/// <summary>
	/// Returns null once the queue is empty; each item is returned only once.
	/// </summary>
	public TutorialScriptItem NextItem()
	{
		if (mItems.Count == 0)
		{
			return null;
		}

		var ret = mItems[0];
		mItems.RemoveAt(0);

		return ret;
	}
}
