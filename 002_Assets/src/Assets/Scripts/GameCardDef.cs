/*
 * Defines the static data of a card kind, filled from XML through FromXmlAttribute fields or built
 * in code through the constructors. Also declares a base class of trigger hooks. GameCard reads
 * this data for type, cost, health and faction checks, and instantiates its Abilities per card.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Qualenia.Xml;
using qualenia.Functional;

/// <summary>
/// The base hooks do nothing, and ModifyPlayerCombat returns 0 unless overridden.
/// </summary>
public class TriggerAbility {
    public virtual void CardPlayed(GameCard gc) { }

    public virtual int ModifyPlayerCombat(GameState game, int combat) {
        return 0;
    }
}

public class GameCardDef {
    /// <summary>
    /// Fields flagged IsRequired must appear in the XML. damageDestroyOnly, beforePlayAbility and
    /// Abilities carry no XML attribute.
    /// </summary>
    [FromXmlAttribute(IsRequired = true)]
    public string name;
    [FromXmlAttribute]
    public string display;
    [FromXmlAttribute(IsRequired = true)]
    public CardType cardType = CardType.None;
    [FromXmlAttribute]
    public StarRealmsFaction[] factions = new StarRealmsFaction[0];
    [FromXmlAttribute]
    public StarRealmsFaction[] allyFactions;
    /// <summary>
    /// tradeCost and health start at -1 and keep that value unless the XML or a constructor sets
    /// them.
    /// </summary>
    [FromXmlAttribute(IsRequired = true)]
    public int tradeCost = -1;
    [FromXmlAttribute]
    public int health = -1;
    [FromXmlAttribute]
    public bool isOutpost;
    [FromXmlAttribute]
    public bool playAllCheck;
    [FromXmlAttribute]
    public StarRealmsFaction[] acquireToHandAlly = new StarRealmsFaction[0];
    [FromXmlAttribute]
    public bool scrapOnDestroy;
    public bool damageDestroyOnly;
    [FromXmlAttribute]
    public bool excludeWhileDealing;
    [FromXmlAttribute]
    public bool onTableOverride;
    public Option<CardAbility> beforePlayAbility = Option<CardAbility>.None;
    public CardAbilityHolder[] Abilities = new CardAbilityHolder[0];
    [FromXmlAttribute]
    public StarRealmsExpansion expansion = StarRealmsExpansion.CoreSet;
    [FromXmlAttribute]
    public string replaces = string.Empty;

    public GameCardDef() {
    }

    /// <summary>
    /// Builds a single-faction definition in code, turning the faction string into a faction
    /// through StarRealmsFaction.Parse.
    /// </summary>
    public GameCardDef(string name, CardType type, string faction, int cost, int health) {
        this.name = name;
        this.cardType = type;
        this.factions = new StarRealmsFaction[] { StarRealmsFaction.Parse(faction)  };
        this.tradeCost = cost;
        this.health = health;
    }

    public GameCardDef(string name, CardType type, StarRealmsFaction faction, int cost, int health) {
        this.name = name;
        this.cardType = type;
        this.factions = new StarRealmsFaction[] { faction };
        this.tradeCost = cost;
        this.health = health;
    }

    public string DisplayName {
        get { return string.IsNullOrEmpty(display) ? name : display; }
    }

    /// <summary>
    /// Compares by reference identity, so only the same faction instance matches. A null factions
    /// array matches nothing.
    /// </summary>
    public bool IsFaction(StarRealmsFaction fac) {
        if (factions == null)
            return false;
        foreach (var f in factions) {
            if (ReferenceEquals(f, fac))
                return true;
        }
        return false;
    }

    public bool HasAllyFaction(StarRealmsFaction fac) {
        if (IsFaction(fac))
            return true;
        if (allyFactions != null) {
            foreach (var f in allyFactions) {
                if (ReferenceEquals(f, fac))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One ability gives its own description. Several are joined, so descriptions A, B and C give
    /// "A and B and C".
    /// </summary>
    string AbilityDescription(List<CardAbility> abs) {
        if (abs.Count == 0)
            return string.Empty;
        if (abs.Count == 1)
            return abs[0].GetDescription();
        var l = new List<string>();
        foreach (var ab in abs) {
            l.Add(ab.GetDescription());
        }
        return string.Join(" and ", l.ToArray());
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the clone shares the factions, allyFactions and Abilities
    /// arrays with the original.
    /// </summary>
    public GameCardDef Clone() {
        return (GameCardDef)this.MemberwiseClone();
    }

    public bool IsShip { get { return cardType == CardType.Ship; } }
    public bool IsBase { get { return cardType == CardType.Base; } }
    public bool IsGambit { get { return cardType == CardType.Gambit; } }
    public bool IsMission { get { return cardType == CardType.Mission; } }
    /// <summary>
    /// Bases, gambits and heroes count as landscape cards; ships and missions do not.
    /// </summary>
    public bool IsLandscape { get { return IsBase || IsGambit || cardType == CardType.Hero; } }
}
