/*
 * Value-based achievement conditions: each subclass supplies one integer from the game state, and
 * ValueTracker compares it with inclusive bounds read from the lessthan and morethan attributes.
 * SumTracker adds up child value trackers and tests the total against its own bounds.
 * DuplicateTracker and CardTracker take their settings from XML attributes through
 * SetAttributesFromXml, and DuplicateTracker checks its own rule instead of bounds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System;
using UnityEngine;
using Qualenia.Xml;


public abstract class ValueTracker : AchievementTracker
{
    public abstract int GetTrackedValue(GameState game);

    public int lessthanValue;
    public bool hasLessThan;

    public int morethanValue;
    public bool hasMoreThan;

    /// <summary>
    /// Set by SumTracker on its children before they parse, so they may omit both bounds.
    /// </summary>
    public bool ignoreMtLt;

    public override void Parse(XmlNode n)
    {
        if (n.Attributes["lessthan"] != null)
        {
            hasLessThan = true;
            lessthanValue = Int32.Parse(n.Attributes["lessthan"].Value);
        }
        if (n.Attributes["morethan"] != null)
        {
            hasMoreThan = true;
            morethanValue = Int32.Parse(n.Attributes["morethan"].Value);
        }

        // A tracker left with neither bound, and not marked by a parent SumTracker, throws here.
        if (!hasLessThan && !hasMoreThan && !ignoreMtLt)
        {
            throw new UnityException("MoreThan and/or LessThan required");
        }
    }

    /// <summary>
    /// The bounds are joined by OR and are inclusive: with lessthan 3 and morethan 10, a value of 2
    /// or 12 is achieved and 5 is not; with no bounds the result is false.
    /// </summary>
    public override bool IsAchieved(GameState game)
    {
        bool r = false;

        if (hasLessThan)
        {
            r = r || GetTrackedValue(game) <= lessthanValue;
        }
        if (hasMoreThan)
        {
            r = r || GetTrackedValue(game) >= morethanValue;
        }

        return r;
    }
}

public class SumTracker : ValueTracker
{
    public List<ValueTracker> conditions = new List<ValueTracker>();

    public override bool IsAchieved(GameState game)
    {
        return base.IsAchieved(game);
    }

    public override int GetTrackedValue(GameState game)
    {
        // With no children the sum is 0. Example: morethan 10 with children authFromBase and
        // tradeFromBase worth 6 and 5 gives 11, which is achieved.
        return conditions.Sum(c => c.GetTrackedValue(game));
    }

    public override void Parse(XmlNode n)
    {
        // Its own bounds are parsed first and are required, unless it is itself a child of another
        // SumTracker.
        base.Parse(n);
        foreach (XmlNode cn in n.ChildNodes)
        {
            string s = char.ToUpper(cn.Name[0]) + cn.Name.Substring(1) + "Tracker";
            Type t = Type.GetType(s);
            if (t == null)
                throw new UnityException("Unable to find " + s);
            ValueTracker tracker = Activator.CreateInstance(t) as ValueTracker;
            tracker.ignoreMtLt = true;
            tracker.Parse(cn);
            conditions.Add(tracker);
        }
    }
}

public class TurnTracker : ValueTracker
{
    public override int GetTrackedValue(GameState game)
    {
        return game.Tracker.Turn;
    }

}

public class AuthTracker : ValueTracker
{
    public override int GetTrackedValue(GameState game)
    {
        return game.HumanPlayer.authority;
    }
}

public class AuthDifTracker : ValueTracker
{
    public override int GetTrackedValue(GameState game)
    {
        // Positive when the human player leads the AI on authority, negative when behind.
        return (game.HumanPlayer.authority - game.AiPlayer.authority);
    }
}

public class AuthFromBaseTracker : ValueTracker
{
    public override int GetTrackedValue(GameState game)
    {
        return game.Tracker.AuthCameFromBases;
    }
}

public class TradeFromBaseTracker : ValueTracker
{
    public override int GetTrackedValue(GameState game)
    {
        return game.Tracker.TradeCameFromBases;
    }
}

public class PurchasedShipTracker : ValueTracker
{
    string cardName;

    public override void Parse(XmlNode n)
    {
        base.Parse(n);
        // Read after base.Parse, so the bounds are still required; a missing card attribute
        // throws.
        cardName = n.Attributes["card"].Value;
    }

    public override int GetTrackedValue(GameState game)
    {
        return game.Tracker.GetCardCount(gc => gc.def.name == cardName && gc.owner == game.HumanPlayer);
    }
}

public class PurchasedTypeTracker : ValueTracker
{
    string cardType;

    public override void Parse(XmlNode n)
    {
        base.Parse(n);
        cardType = n.Attributes["type"].Value;
    }

    public override int GetTrackedValue(GameState game)
    {
        switch (cardType)
        {
            case "base":
                return game.Tracker.GetCardCount(gc => gc.def.IsBase && gc.owner == game.HumanPlayer);
            case "gambit":
                return game.Tracker.GetCardCount(gc => gc.def.IsGambit && gc.owner == game.HumanPlayer);
            case "ship":
                return game.Tracker.GetCardCount(gc => gc.def.IsShip && gc.owner == game.HumanPlayer);
            case "outpost":
                return game.Tracker.GetCardCount(gc => gc.def.isOutpost && gc.owner == game.HumanPlayer);
            // An unrecognized type always yields 0, so a lessthan bound of 0 or more is then
            // always met.
            default:
                return 0;
        }
    }
}

/// <summary>
/// Achieved once any single card name appears at least min times in the human player's deck,
/// optionally only among cards of one faction.
/// </summary>
public class DuplicateTracker : AchievementTracker
{
    [FromXmlAttribute] public StarRealmsFaction faction;
    [FromXmlAttribute] public int min = 2;

    public override void Parse(XmlNode n)
    {
        base.Parse(n);
        this.SetAttributesFromXml(n as XmlElement);
    }

    public override bool IsAchieved(GameState game)
    {
        var deck = game.HumanPlayer.TotalDeck;
        // A null faction leaves the whole deck in the count.
        if (faction != null)
        {
            deck = deck.Where(c => c.HasFaction(faction)).ToList();
        }
        var counts = new Dictionary<string, int>();
        foreach (var c in deck)
        {
            // Counting stops at the first name to reach min: with min 3 and cards A, B, A, A it
            // returns true on the fourth card.
            counts[c.def.name] = counts.TryGetValue(c.def.name, out var n) ? n + 1 : 1;
            if (counts[c.def.name] >= min)
                return true;
        }
        return false;
    }
}


public class CardTracker : ValueTracker
{
    public enum CardTrackerSource
    {
        ScrappedCards,
        MyPermanents
    }

    /// <summary>
    /// Defaults to ScrappedCards, the enum's first value, when nothing assigns it.
    /// </summary>
    [FromXmlAttribute] public CardTrackerSource source;

    [FromXmlAttribute] public CardType cardType = CardType.None;

    public override void Parse(XmlNode n)
    {
        base.Parse(n);
        this.SetAttributesFromXml(n as XmlElement);
    }

    private bool FilterCard(GameCard c)
    {
        var filter = true;

        // CardType.None means no filter on card type.
        filter &= cardType == CardType.None || c.def.cardType == cardType;

        return filter;
    }

    public override int GetTrackedValue(GameState game)
    {
        IEnumerable<GameCard> cards;
        switch(source)
        {
            case CardTrackerSource.ScrappedCards:
                cards = game.Tracker.ScrappedCards;
                break;
            case CardTrackerSource.MyPermanents:
                cards = game.HumanPlayer.mPermanents;
                break;
            default:
                // Only reachable with a value outside the enum's two members.
                throw new System.ArgumentException("source="+source);
        }

        return cards.Count(c => FilterCard(c));
    }
}
