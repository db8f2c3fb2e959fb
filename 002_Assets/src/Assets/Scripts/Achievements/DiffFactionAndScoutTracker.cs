/*
 * Returns the human deck's count of cards in the XML-given faction minus its count of cards named
 * Scout, so 5 faction cards and 8 Scouts give -3.
 */
using UnityEngine;
using System.Xml;
using com.belvaro;
using Qualenia.Xml;

public class DiffFactionAndScoutTracker : ValueTracker
{
    [FromXmlAttribute(IsRequired = true)]
    public StarRealmsFaction faction;

    override public void Parse(XmlNode n)
    {
        base.Parse(n);
        XmlExtensions.SetAttributesFromXml(this, n as XmlElement);
    }

    override public int GetTrackedValue(GameState game)
    {
        return game.HumanPlayer.TotalDeck.FindAll(c => c.def.IsFaction(faction)).Count - game.HumanPlayer.TotalDeck.FindAll(c => c.def.name == "Scout").Count;
    }
}
