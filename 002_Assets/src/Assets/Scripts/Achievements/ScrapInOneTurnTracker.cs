/*
 * Reports the most cards scrapped in one turn, either from named card locations or for a card
 * name, using attributes copied onto the public fields from XML.
 */
using UnityEngine;
using System.Xml;
using com.belvaro;
using Qualenia.Xml;

public class ScrapInOneTurnTracker : ValueTracker
{
    [FromXmlAttribute]
    public string card;
    [FromXmlAttribute]
    public string cardLoc;
    [FromXmlAttribute]
    public string cardLoc2;

    public override void Parse(System.Xml.XmlNode n)
    {
        base.Parse(n);
        XmlExtensions.SetAttributesFromXml(this, n as XmlElement);
    }

    public override int GetTrackedValue(GameState game)
    {
        if (!string.IsNullOrEmpty(cardLoc))
        {
            if (string.IsNullOrEmpty(cardLoc2))
            {
                // Location names are parsed case-insensitively on every call; with cardLoc2 the
                // separate maxima of the two locations are added, so 2 and 3 give 5.
                return game.Tracker.GetMaxCardLocScrappedInOneTurn((CardLoc)System.Enum.Parse(typeof(CardLoc), cardLoc, true));
            }
            else
            {
                return game.Tracker.GetMaxCardLocScrappedInOneTurn((CardLoc)System.Enum.Parse(typeof(CardLoc), cardLoc, true)) + game.Tracker.GetMaxCardLocScrappedInOneTurn((CardLoc)System.Enum.Parse(typeof(CardLoc), cardLoc2, true));
            }
        }
        else
        {
            return game.Tracker.GetMaxScrappedInOneTurn(card);
        }
    }
}
