/*
 * Counts cards in the human player's full deck that match criteria read from XML attributes. Named
 * cards are counted on their own and bypass every other filter. Otherwise each attribute that is
 * present narrows the deck in turn, so filters combine with AND, and with none set the whole deck
 * size is returned.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using com.belvaro;

public class CardInDeckTracker : ValueTracker
{
    protected string cardName;
    protected string card2Name;
    protected string card3Name;
    protected StarRealmsFaction faction;
    protected StarRealmsFaction[] factions;
    protected string cost;
    protected string costMax;
    protected string costMin;
    protected string costEquals;
    protected bool IsBase;

    override public void Parse(XmlNode n)
    {
        base.Parse(n);
        if (n.Attributes["card"] != null)
        {
            cardName = n.Attributes["card"].Value;
            // card2 and card3 are read only when card is present.
            if (n.Attributes["card2"] != null)
            {
                card2Name = n.Attributes["card2"].Value;
            }
            if (n.Attributes["card3"] != null)
            {
                card3Name = n.Attributes["card3"].Value;
            }
        }
        if (n.Attributes["faction"] != null)
        {
            faction = StarRealmsFaction.Parse(n.Attributes["faction"].Value);
        }
        if (n.Attributes["factions"] != null)
        {
            // A comma-separated list, with spaces trimmed around each faction name.
            factions = n.Attributes["factions"].Value.Split(',').Select(s=>StarRealmsFaction.Parse(s.Trim())).ToArray();
        }
        if (n.Attributes["cost"] != null)
        {
            cost = n.Attributes["cost"].Value;
        }
        if (n.Attributes["costMax"] != null)
        {
            costMax = n.Attributes["costMax"].Value;
        }
        if (n.Attributes["costMin"] != null)
        {
            costMin = n.Attributes["costMin"].Value;
        }
        if (n.Attributes["costEquals"] != null)
        {
            costEquals = n.Attributes["costEquals"].Value;
        }
        if (n.Attributes["base"] != null)
        {
            // Convert.ToBoolean accepts true or false in any case and throws on other text.
            IsBase = System.Convert.ToBoolean(n.Attributes["base"].Value);
        }
    }

    override public int GetTrackedValue(GameState game)
    {
        List<GameCard> list = game.HumanPlayer.TotalDeck;
        if (!string.IsNullOrEmpty(cardName))
        {
           // Counts under each name are summed, so card, card2 and card3 with 2, 1 and 0 copies
           // give 3.
           int cardCount = game.HumanPlayer.TotalDeck.FindAll(c => c.def.name == cardName).Count;
            if(!string.IsNullOrEmpty(card2Name))
               cardCount +=game.HumanPlayer.TotalDeck.FindAll(c => c.def.name == card2Name).Count;
            if(!string.IsNullOrEmpty(card3Name))
                cardCount +=game.HumanPlayer.TotalDeck.FindAll(c => c.def.name == card3Name).Count;
            return cardCount;
        }
        if (faction != null)
        {
            list = list.FindAll(c => c.HasFaction(faction));
        }
        if (factions != null)
        {
            // A card passes if it has any of the listed factions.
            list = list.FindAll(c => factions.Any(f => c.HasFaction(f)));
        }
        if (!string.IsNullOrEmpty(cost))
        {
            // cost keeps only cards strictly above it, while costMin and costMax are inclusive
            // bounds, so costMin 3 with costMax 5 keeps costs 3, 4 and 5. Cost strings are parsed
            // inside the predicate for each card, so non-numeric text throws only when there are
            // cards to test.
            list = list.FindAll(c => c.def.tradeCost > int.Parse(cost));
        }
        if (!string.IsNullOrEmpty(costMin))
        {
            list = list.FindAll(c => c.def.tradeCost >= int.Parse(costMin));
        }
        if (!string.IsNullOrEmpty(costMax))
        {
            list = list.FindAll(c => c.def.tradeCost <= int.Parse(costMax));
        }
        if (!string.IsNullOrEmpty(costEquals))
        {
            list = list.FindAll(c => c.def.tradeCost == int.Parse(costEquals));
        }
        if (IsBase)
        {
            list = list.FindAll(c => c.def.IsBase);
        }
        return list.Count;
    }
}
