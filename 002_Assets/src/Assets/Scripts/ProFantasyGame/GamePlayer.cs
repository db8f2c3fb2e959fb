/*
 * Holds one player's resources, card piles and foil cosmetic assignments. The pile lists are the
 * live state, and the queries and counters read them in their own pile orders. Foil effects in
 * specialEffects are turned into foilEffectMap, which maps each effect to the card IDs chosen to
 * show it. cardIdMaterialMap then maps each of those IDs to the effect's value. The game reference
 * is not serialized, so it must be set again before calling row lookups, StartGame or
 * ProcessFoilEffects.
 */
using System;
using System.Collections.Immutable;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using MoonSharp.Interpreter;

public class GamePlayer
{
    public int PlayerId;

    public string name;
    public string avatar;

    public List<SpecialEffect>  specialEffects = new List<SpecialEffect>();
    /// <summary>
    /// The keys are SpecialEffect instances, and that class does not override Equals, so lookups
    /// match by reference. An entry only lines up with the same object that is in specialEffects.
    /// </summary>
    public ImmutableDictionary<SpecialEffect, ImmutableList<int>> foilEffectMap = ImmutableDictionary<SpecialEffect, ImmutableList<int>>.Empty;
    public ImmutableDictionary<int, string>                     cardIdMaterialMap = ImmutableDictionary<int, string>.Empty;
    
    public int authority = 50;
    public int trade;
    public int combat;
    public int discardAtStart;
    public bool stealth;
    
    public List<AbilityEffect> abilityEffects = new List<AbilityEffect>();


    

    [JsonIgnore]
    public GameState game;

    public List<GameCard> hand = new List<GameCard>();
    public List<GameCard> deck = new List<GameCard>();
    public List<GameCard> played = new List<GameCard>();
    public List<GameCard> discard = new List<GameCard>();
    public List<GameCard> mPermanents = new List<GameCard>();
    public List<GameCard> mMissions = new List<GameCard>();
    
    public string aiType;

    public bool showMissions;
    public bool disableMissionWin;
    public string altMissionReward;
    
    public StarRealmsFaction loyalty;

    public GamePlayer()
    {}

    public bool IsAi => aiType != null;

    public IEnumerable<GameCard> Hand => hand;
    public IEnumerable<GameCard> Deck => deck;
    public IEnumerable<GameCard> Played => played;

    public IEnumerable<GameCard> Discard => discard;


    public List<GameCard> TotalDeck
    {
        get
        {
            List<GameCard> ret = new List<GameCard>();

            ret.AddRange(hand);
            ret.AddRange(deck);
            ret.AddRange(played);
            ret.AddRange(discard);
            ret.AddRange(mPermanents);
            ret.AddRange(mMissions);

            return ret;
        }
    }
    /// <summary>
    /// Returns the list objects themselves, not copies, so callers that add or remove cards change
    /// the player's or game's state directly. The center row and explorer row are shared through
    /// game.
    /// </summary>
    public List<GameCard> GetCards(CardLoc loc)
    {
        switch (loc)
        {
            case CardLoc.Hand: return hand;
            case CardLoc.Played: return played;
            case CardLoc.Discard: return discard;
            case CardLoc.Base: return mPermanents;
            case CardLoc.Deck: return deck;
            case CardLoc.CenterRow: return game.CenterRowCardList;
            case CardLoc.ExplorerRow: return game.ExplorerRow;
            case CardLoc.Missions: return mMissions;
            default: throw new ArgumentException("Invalid CardLoc "+loc.ToString());
        }
    }

    /// <summary>
    /// Parses the location name and keeps the cards for which the Lua closure returns true. Any
    /// failure, including an unknown name, is thrown again with only the inner message.
    /// </summary>
    public GameCard[] GetCards(string loc, Closure closure) {
        try {
            var cl = (CardLoc)Enum.Parse(typeof(CardLoc), loc);
            return GetCards(cl).Where(c => closure.Call(c).Boolean).ToArray();
        } catch (Exception e) {
            throw new Exception($"Error filtering cards {e.Message}");
        }
    }

    public void StartGame(int draw)
    {
        // A player with no deck gets the default 8 Scouts and 2 Vipers. A preset deck is kept as
        // it is, but it is still shuffled.
        if (deck.Count == 0)
        {
            game.CreateCards(this, deck, 8, "Scout", CardLoc.Deck);
            game.CreateCards(this, deck, 2, "Viper", CardLoc.Deck);
        }

        CardUtils.Shuffle(deck, game.Random);

        this.trade = 0;
        this.combat = 0;

        StartGameDraw(draw);
    }



    public void StartGameDraw( int draw)
    {
        for (int i = 0; i < draw; i++)
        {
            // The top of the deck is the last element. draw must not be larger than deck.Count.
            GameCard c = deck[deck.Count - 1];  
            deck.RemoveAt(deck.Count - 1);
            c.loc = CardLoc.Hand;
            hand.Add(c);
        }
    }

    public override string ToString()
    {
        return name + "(" + PlayerId + ")";
    }

    public int RealBaseCount { get { return Permanents.Where(p => p.def.IsBase).Count(); } }

    private static IEnumerable<GameCard> FilterBases(List<GameCard> lst)
    {
        foreach (var c in lst)
        {
            if (c.def.IsBase) yield return c;
        }
    }

    public IEnumerable<GameCard> RealBases { get { return FilterBases(mPermanents); } }

    public IEnumerable<GameCard> Permanents { get { return mPermanents; } }
    public IEnumerable<GameCard> InPlay { get { return played.Concat(mPermanents);  } }
    /// <summary>
    /// Covers every pile except the deck, in the same way as AllCardsExceptDeck but in a different
    /// order.
    /// </summary>
    public IEnumerable<GameCard> AllCardsInPlay { get { return mPermanents.Concat(discard).Concat(hand).Concat(played).Concat(mMissions); } }
    public IEnumerable<GameCard> AllCards { get { return mPermanents.Concat(discard).Concat(hand).Concat(played).Concat(mMissions).Concat(deck); } }

    public int EveryCard(GameCardFilterDelegate dlg)
    {
        int retVal = 0;
        

        foreach (var card in mPermanents)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        foreach (var card in discard)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        foreach (var card in hand)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        foreach (var card in deck)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        foreach (var card in played)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        foreach (var card in mMissions)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        return retVal;
    }

    /// <summary>
    /// Counts matches in permanents, hand, played and missions only. Unlike AllCardsInPlay, this
    /// leaves out the discard pile.
    /// </summary>
    public int EveryCardInPlay(GameCardFilterDelegate dlg)
    {
        int retVal = 0;
        

        foreach (var card in mPermanents)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        foreach (var card in hand)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        foreach (var card in played)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        foreach (var card in mMissions)
        {
            retVal += dlg(card) ? 1 : 0;
        }

        return retVal;
    }

    public IEnumerable<GameCard> AllCardsExceptDeck
    {
        get
        {
            return mPermanents.Concat(hand).Concat(played).Concat(discard).Concat(mMissions);
        }
    }

    
    public GameCard PeekDeck(int i)
    {
        // Index 0 is the top card. For example, with 5 cards, PeekDeck(2) reads deck[2], and
        // PeekDeck(5) returns null.
        var pos = deck.Count - i - 1;
        if (pos < 0) return null;
        return deck[pos];
    }

    public int TotalDeckCount
    {
        get
        {
            return mPermanents.Count
                + hand.Count 
                + deck.Count
                + played.Count
                + discard.Count
                + mMissions.Count;
        }
    }
    
    public void AddPermanent(GameCard gc)
    {
        mPermanents.Add(gc);
    }

    public void RemovePermanent(GameCard gc)
    {
        mPermanents.Remove(gc);
    }

    public void ProcessFoilEffects()
    {
        // Assigns foil holders for each foil effect, adding only as many as the quantity is above
        // the number of holders already chosen. For example, a quantity of 3 with holders [12]
        // asks for two more IDs. If only one matching card is left, the list becomes two IDs long,
        // and a later call tries again.
        foilEffectMap = specialEffects
                       .Where(e => e._effectType == SpecialEffectType.FoilCard)
                       .Aggregate(foilEffectMap, (l, e) =>
                        {
                            ImmutableList<int> holdPos;
                            l.TryGetValue(e, out holdPos);
                            holdPos = holdPos ?? ImmutableList<int>.Empty;

                            var numFoils = e.quantity - holdPos.Count;
                            
                            if (numFoils == 0) return l;
                            var excludeCards = holdPos.ToList();

                            holdPos = Enumerable.Range(0, numFoils).Aggregate(holdPos, (cl, i) =>
                            {
                                // Candidates are unmodified cards (origDef null) from every pile
                                // whose name matches the effect's card name, ignoring case. IDs
                                // already chosen in this pass or earlier are skipped.
                                var crd = TotalDeck
                                   .Where(c => c.origDef == null)
                                   .Where(c => c.def.name.ToLower() == e.cardName.ToLower())
                                   .Where(c => !excludeCards.Contains(c.CardId))
                                   .Select(c => c.CardId)
                                   .ToList();
                                if (crd.Count == 0) return cl;
                                var cid = crd.First();
                                excludeCards.Add(cid);
                                return cl.Add(cid);
                            });


                            return l.SetItem(e, holdPos);
                        });

        // Each held card ID is mapped to the full value of its effect. Entries are only set, never
        // removed, so IDs that were mapped before stay in the map.
        cardIdMaterialMap = foilEffectMap.Aggregate(cardIdMaterialMap, (m, kv) => m.SetItems(kv.Value.Select(cid => new KeyValuePair<int,string>(cid, kv.Key.value)))
                                                                                   .ToImmutableDictionary());
    }

    public void AddNewFoilCard(string cosmetic)
    {
        // Matches an existing foil by its whole value, ignoring case, and adds one to that
        // effect's quantity. Otherwise it adds a new effect with quantity 1. The holders are then
        // chosen again straight away.
        if (specialEffects == null) specialEffects = (new List<SpecialEffect>() {new SpecialEffect(SpecialEffectType.FoilCard, cosmetic, 1)});
        else
        {
            var existing = specialEffects.Where(e => e._effectType == SpecialEffectType.FoilCard
                                                  && e.value.ToLower() == cosmetic.ToLower()).FirstOrDefault();
            if (existing != null)
            {
                existing.quantity++;
            }
            else
            {
                specialEffects.Add(new SpecialEffect(SpecialEffectType.FoilCard, cosmetic, 1));
            }
        }
        ProcessFoilEffects();
    }


    public bool FoilCardAvailable(string cardName)
    {
        // True when any foil effect for this card name still has room for another holder.
        return specialEffects.Any(e => e._effectType == SpecialEffectType.FoilCard
                                    && e.cardName.ToLower() == cardName.ToLower()
                                    && FoilCardAvailable(e));
    }

    bool FoilCardAvailable(SpecialEffect effect)
    {
        if (effect._effectType != SpecialEffectType.FoilCard) throw new Exception("GamePlayer: Effect is not a foil effect!");
        ImmutableList<int> holdPos;
        foilEffectMap.TryGetValue(effect, out holdPos);

        // An effect with no map entry yet counts as available.
        return (holdPos == null) || (holdPos.Count < effect.quantity);
    }

    public bool CardIsFoil(GameCard card)
    {
        // A card is foil only if its ID was assigned as a holder of a foil effect for its own card
        // name.
        return specialEffects.Any(e =>
        {
            if (e._effectType != SpecialEffectType.FoilCard) return false;
            if (e.cardName.ToLower() != card.def.name.ToLower()) return false;
            ImmutableList<int> holders;
            foilEffectMap.TryGetValue(e, out holders);
            return holders != null ? holders.Contains(card.CardId) : false;
        });
    }
}    
