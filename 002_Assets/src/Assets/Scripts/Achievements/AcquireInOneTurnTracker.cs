/*
 * Reports the largest number of cards acquired in a single turn, optionally limited by faction and
 * card type, by choosing one of the game tracker's per-turn maxima from the parsed attributes.
 */
using UnityEngine;
using System.Xml;
using com.belvaro;
using System.Linq;

public class AcquireInOneTurnTracker : ValueTracker
{
    public string faction;
    public CardType cardType = CardType.None;

    public override int GetTrackedValue(GameState game)
    {
        // The value same takes the largest per-faction maximum across each main faction, so
        // per-faction values 1, 3 and 2 give 3.
        if (faction == "same")
        {
            int max = 0;
            foreach (StarRealmsFaction f in StarRealmsFaction.MAIN_FACTIONS)
            {
                if (cardType == CardType.None)
                {
                    max = System.Math.Max(game.Tracker.GetMaxFactionAcquiredInOneTurn(f), max);
                }
                else
                {
                    max = System.Math.Max(game.Tracker.GetMaxCardTypeAndFactionAcquiredInOneTurn(cardType, f), max);
                }
            }
            return max;
        }
        else if (string.IsNullOrEmpty(faction))
        {
            // With no faction attribute any faction counts; the card type then narrows the count,
            // or the overall maximum is used.
            if (cardType != CardType.None)
            {
                return game.Tracker.GetMaxCardTypeAcquiredInOneTurn(cardType);
            }
            else
            {
                return game.Tracker.GetMaxAcquiredInOneTurn();
            }
        }
        else
        {
            // Any other value is parsed as a faction name on each call.
            StarRealmsFaction f = StarRealmsFaction.Parse(faction);
            if (cardType != CardType.None)
            {
                return game.Tracker.GetMaxCardTypeAndFactionAcquiredInOneTurn(cardType, f);
            }
            else
            {
                return game.Tracker.GetMaxFactionAcquiredInOneTurn(f);
            }
        }
    }

    public override void Parse(System.Xml.XmlNode n)
    {
        base.Parse(n);
        if (n.Attributes["faction"] != null)
        {
            faction = n.Attributes["faction"].Value;
        }
        if (n.Attributes["cardType"] != null)
        {
            // Enum.Parse here is case-sensitive and throws on a name that is not a CardType
            // member.
            cardType = (CardType)System.Enum.Parse(typeof(CardType), n.Attributes["cardType"].Value);
        }
    }
}
