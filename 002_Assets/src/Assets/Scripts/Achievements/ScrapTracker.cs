/*
 * Counts scrapped cards recorded by the game tracker, filtered by name, faction and card type, or
 * reports bases scrapped in play when the cardLoc attribute is true.
 */
using UnityEngine;
using System.Xml;
using com.belvaro;

public class ScrapTracker : ValueTracker
{
    string cardName = string.Empty;
    string faction;

    bool hasCardType;
    bool hasTargetCard;
    CardType cardType;
    bool hasCardLoc;

    public override void Parse(System.Xml.XmlNode n)
    {
        if (n.Attributes["faction"] != null)
        {
            faction = n.Attributes["faction"].Value;
        }
        // The attribute is spelled cardtype here and is parsed case-insensitively.
        if (n.Attributes["cardtype"] != null)
        {
            cardType = (CardType)System.Enum.Parse(typeof(CardType),n.Attributes["cardtype"].Value, true);
            hasCardType = true;
        }
        if (n.Attributes["card"] != null)
        {
            cardName = n.Attributes["card"].Value;
            hasTargetCard = true;
        }
        if (n.Attributes["cardLoc"] != null)
        {
            // cardLoc is a boolean here, not a location, and bool.Parse throws on text other than
            // true or false.
            hasCardLoc = bool.Parse(n.Attributes["cardLoc"].Value);
        }

        base.Parse(n);
    }

    public override int GetTrackedValue(GameState game)
    {
        if (!hasCardLoc)
        {
            // Each filter that is set must pass, so with none set every scrapped card counts; the
            // faction text is parsed again for each card.
            return game.Tracker.ScrappedCards.FindAll(c =>
            {
                if (!string.IsNullOrEmpty(cardName) && c.def.name != cardName)
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(faction) && !c.HasFaction(StarRealmsFaction.Parse(faction)))
                {
                    return false;
                }
                if (hasCardType && c.def.cardType != cardType)
                {
                    return false;
                }
                return true;
            }).Count;
        }
        else
        {
            return game.Tracker.BasesScrappedInPlay;
        }
    }
}
