/*
 * Holds the card definitions parsed from the cards resource in one shared instance, built by the
 * static initializer. It maps names to definitions and exposes per-expansion card quantities from
 * the parser. It also fills a deck with one GameCard per copy for the selected expansions.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class CardDefsLoader {
    public static Func<string> XmlLoader;
}

public class CardDefs {
    private static CardDefs GlobalInstance = new CardDefs();
    public Dictionary<string, GameCardDef> cardDefs = new Dictionary<string, GameCardDef>();
    private CardParser mParser;
    private CardDefs() {
        Init();
    }

    /// <summary>
    /// Indexing throws KeyNotFoundException when the expansion is absent. RetrieveQuantity also
    /// throws when the card is absent.
    /// </summary>
    public Dictionary<GameCardDef, int> GetExpansionDictionary(StarRealmsExpansion exp) {
        return mParser.expCards[exp];
    }

    public int RetrieveQuantity(StarRealmsExpansion exp, GameCardDef def) {
        return mParser.expCards[exp][def];
    }

    /// <summary>
    /// Loads the cards TextAsset through Unity's Resources and rebuilds the name map. A later
    /// definition with the same name replaces an earlier one.
    /// </summary>
    public void Init() {
        mParser = new CardParser();
        string xml = (Resources.Load("cards") as TextAsset).text;
        mParser.Parse(xml);
        cardDefs = new Dictionary<string, GameCardDef>();
        foreach (var cd in mParser.cards) {
            cardDefs[cd.name] = cd;
        }
    }

    private void AddDeck(GameState owner, List<GameCard> deck, int qty, string name) {
        owner.CreateCards(null, deck, qty, name, CardLoc.MainDeck);
    }

    /// <summary>
    /// Each excluded faction filters the expansion's dictionary again, dropping any def that lists
    /// that faction. Each remaining def then adds its quantity of cards in the MainDeck location,
    /// so quantity 3 adds three cards.
    /// </summary>
    public void CreateStartDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp, params StarRealmsFaction[] excludeFactions) {
        foreach (StarRealmsExpansion e in exp.Expansions) {
            Dictionary<GameCardDef, int> current = mParser.expCards[e];
            foreach (StarRealmsFaction remove in excludeFactions) {
                current = current.Where(kv => !kv.Key.factions.Contains(remove)).ToDictionary(kv => kv.Key, kv => kv.Value);
            }
            foreach (KeyValuePair<GameCardDef, int> kv in current) {
                AddDeck(owner, deck, kv.Value, kv.Key.name);
            }
        }
    }

    /// <summary>
    /// Tries the exact name first, then a case-insensitive prefix match. Several prefix matches
    /// resolve in dictionary enumeration order. Throws when nothing matches.
    /// </summary>
    public GameCardDef GetDef(string name) {
        if (cardDefs.ContainsKey(name))
            return cardDefs[name];
        foreach (string k in cardDefs.Keys) {
            if (k.ToLowerInvariant().StartsWith(name.ToLowerInvariant()))
                return cardDefs[k];
        }
        throw new Exception("Unable to find card:" + name + ".");
    }

    public static CardDefs Instance { get { return CardDefs.GlobalInstance; } }
}
