/*
 * Exposes game helpers to MoonSharp Lua card scripts. The static constructor registers the game
 * types as userdata before any script is built. CreateScript then publishes the static members of
 * LuaScripting, StarRealmsFaction and CardLoc as Lua globals. Scripts call these static methods
 * with the game state or a card they were given. The methods queue ability effects for the current
 * player, read turn counters held in the game tracker, or move and create cards directly. Faction,
 * card type, location and reason arguments arrive from Lua as strings and are parsed here, and
 * Enum.Parse throws on an unknown name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop.LuaStateInterop;
using UnityEngine;

public class LuaScripting
{
    /// <summary>
    /// Runs once before the class is first used, so every script built by CreateScript can read
    /// members of these types and receive them as arguments.
    /// </summary>
    static LuaScripting()
    {
        UserData.RegisterType<IGameState>();
        UserData.RegisterType<GameCard>();
        UserData.RegisterType<GameCardDef>();
        UserData.RegisterType<List<GameCard>>();
        UserData.RegisterType<GamePlayer>();
        UserData.RegisterType<StarRealmsFaction>();
        UserData.RegisterType<StarRealmsExpansion>();
        UserData.RegisterType<LuaScripting>();
        UserData.RegisterType<GameState>();
        UserData.RegisterType<CardType>();
        UserData.RegisterType<SelectedExpansions>();
        UserData.RegisterType<CardAbility>();
        UserData.RegisterType<CardAbilityHolder>();
        UserData.RegisterType<CardLoc>();
        UserData.RegisterType<CardMovedReason>();
        UserData.RegisterType<GameTracker>();
    }

    public LuaScripting()
    {
    }

    /// <summary>
    /// Each call returns a fresh Script with its own globals. The three static tables let Lua call,
    /// for example, LuaScripting.PushDrawEffect(game, 2) without holding an instance.
    /// </summary>
    public static Script CreateScript()
    {
        Script script = new Script();
        script.Globals["LuaScripting"] = UserData.CreateStatic<LuaScripting>();
        script.Globals["StarRealmsFaction"] = UserData.CreateStatic<StarRealmsFaction>();
        script.Globals["CardLoc"] = UserData.CreateStatic<CardLoc>();

        return script;
    }

    /// <summary>
    /// The Push helpers queue an AbilityEffect for the current player instead of applying it at
    /// once. The optional card is handed to the effect together with the ability.
    /// </summary>
    public static void PushSelfDiscardEffect(GameState game, int v, GameCard card = null)
    {
        game.PushEffect(game.CurrentPlayer, new AbilityEffect(new SelfDiscardAbility(v), card));
    }

    /// <summary>
    /// Queued on the current player exactly like PushSelfDiscardEffect; only the ability type
    /// differs.
    /// </summary>
    public static void PushOppDiscardEffect(GameState game, int v, GameCard card = null)
    {
        game.PushEffect(game.CurrentPlayer, new AbilityEffect(new DiscardCardAbility(v), card));
    }

    public static void PushScrapHandDiscardEffect(GameState game, GameCard card = null)
    {
        game.PushEffect(game.CurrentPlayer, new AbilityEffect(new ScrapHandDiscardAbility(), card));
    }

    public static void PushDrawEffect(GameState game, int v, GameCard card = null)
    {
        game.PushEffect(game.CurrentPlayer, new AbilityEffect(new DrawCardAbility(v), card));
    }

    public static void PushAddCombatEffect(GameState game, int v, GameCard card = null)
    {
        game.PushEffect(game.CurrentPlayer, new AbilityEffect(new AddCombatAbility(v), card));
    }

    public static void PushAddTradeEffect(GameState game, int v, GameCard card = null)
    {
        game.PushEffect(game.CurrentPlayer, new AbilityEffect(new AddTradeAbility(v), card));
    }

    public static void PushAddAuthorityEffect(GameState game, int v, GameCard card = null)
    {
        game.PushEffect(game.CurrentPlayer, new AbilityEffect(new AddAuthorityAbility(v), card));
    }


    public static void PushAllyEffect(GameState game, string f, GameCard card = null)
    {
        // The faction name is parsed before the ally trigger ability is built for it.
        StarRealmsFaction fac = StarRealmsFaction.Parse(f);
        game.PushEffect(game.CurrentPlayer, new AbilityEffect(new TriggerAllyAbility(fac), card));
    }


    public static void ShowMessage(GameState game, string m)
    {
        game.ActionTaker.ShowMessage(m, null, GameMessageType.Normal);
    }


    public static void OppAddAuthority(GameState game, int v, GameCard card = null)
    {
        // Reads the opponent's authority and writes back that value plus v through SetAuthority,
        // so a negative v lowers it. The GameContext carries the optional card.
        game.SetAuthority(game.OppPlayer(game.currentPlayer), game.OppPlayer(game.currentPlayer).authority + v, new GameContext(game, card));
    }

    public static void AddAuthority(GameState game, int v, GameCard card = null)
    {
        game.SetAuthority(game.currentPlayer, game.currentPlayer.authority + v, new GameContext(game, card));
    }

    public static int CurrentPlayerHandCount(GameState game)
    {
        return game.currentPlayer.GetCards(CardLoc.Hand).Count;
    }

    public static void ScrapCenterRowHighest(GameState game)
    {
		// The guard is needed because Last throws on an empty sequence. OrderBy is stable, so
		// among cards tied for the highest cost, the one latest in the row is scrapped.
		if (game.CenterRowCardList.Count > 0)
        	game.ScrapCard(game.CenterRowCardList.OrderBy(c => c.def.tradeCost).Last());
    }

    public static void ScrapCenterRowLowest(GameState game)
    {
		// Same guard for First. Among cards tied for the lowest cost, the earliest one in the row
		// is scrapped.
		if (game.CenterRowCardList.Count > 0)
	        game.ScrapCard(game.CenterRowCardList.OrderBy(c => c.def.tradeCost).First());
    }

    /// <summary>
    /// True if the card's definition belongs to any one of the named factions. With no names passed
    /// it returns false.
    /// </summary>
    public static bool CardIsFaction(GameCard card, params string[] fac)
    {
        foreach(var f in fac)
        {
            if (card.def.IsFaction(StarRealmsFaction.Parse(f)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike CardIsFaction, this asks the card itself through HasAllyFaction. With no names passed
    /// it checks every main faction, so CardHasFaction(card) asks whether the card has any main
    /// faction.
    /// </summary>
    public static bool CardHasFaction(GameCard card, params string[] fac)
    {
        var farr = fac.Select<string, StarRealmsFaction>(StarRealmsFaction.Parse).ToArray();
        if (farr.Count() == 0)
        {
            farr = StarRealmsFaction.MAIN_FACTIONS;
        }
        
        foreach (var f in farr)
        {
            if (card.HasAllyFaction(f))
            {
                return true;
            }
        }
        return false;
    }

    public static bool CardHasName(GameCard card, string name)
    {
        // The comparison ignores case by lowering both sides.
        return card.def.name.ToLower() == name.ToLower();
    }

    public static bool CardOfFactionPlayed(GameState game, string f)
    {
        return game.GetPlayedFactionCountThisTurn(StarRealmsFaction.Parse(f)) > 0; 
    }

    public static bool CardsOfAllFactionsPlayed(GameState game)
    {
        // Returns false at the first main faction with no card played this turn.
        foreach(StarRealmsFaction faction in StarRealmsFaction.MAIN_FACTIONS)
        {
            if (game.GetPlayedFactionCountThisTurn(faction) == 0)
            {
                return false;
            }
        }
        return true;
    }

    public static bool FirstCardOfFactionPlayed(GameState game, string f)
    {
        // This needs exactly one, not at least one: once a second card of the faction is counted
        // this turn, it returns false.
        return game.GetPlayedFactionCountThisTurn(StarRealmsFaction.Parse(f)) == 1; 
    }

    public static int NumSameFactionPlayed(GameState game, GameCard card)
    {
        // Sums this turn's counts for every main faction the card's definition belongs to. A card
        // of factions X and Y, with 2 and 1 played, gives 3.
        int count = 0;
        foreach(StarRealmsFaction faction in StarRealmsFaction.MAIN_FACTIONS)
        {
            if (card.def.IsFaction(faction))
            {
                count += game.GetPlayedFactionCountThisTurn(faction);
            }

        }
        return count;
    }

    public static int NumShipFactionsPlayed(GameState game, bool includeDuals=false)
    {
        if (!includeDuals)
        {
            // Without duals, each tracked entry is split by ParseDual into single factions,
            // deduplicated, and Unaligned is dropped. Entries X and a dual of X and Y give 2 (X,
            // Y).
            return game.Tracker.ShipFactionsPlayedThisTurn.SelectMany<string, StarRealmsFaction>(StarRealmsFaction.ParseDual).Distinct().Where(f => f != StarRealmsFaction.Unaligned).Count();
        }
        else
        {
            // With duals, each stored entry other than Unaligned's name counts as it is, with no
            // splitting or Distinct. The same two entries also give 2, but as two separate
            // entries.
            return game.Tracker.ShipFactionsPlayedThisTurn.Where(f => f != StarRealmsFaction.Unaligned.ToString()).Count();
        }
        
    }

    public static int NumDiffFactionsInPlay(GameState game, string cardType = "", bool includeDuals = false)
    {
        // The current player's permanents and played cards are examined together.
        IEnumerable<GameCard> cards = game.CurrentPlayer.Permanents.Concat(game.CurrentPlayer.Played);
        if (! string.IsNullOrEmpty(cardType))
        {
            // "Outpost" and "ShipOrBase" are special names handled here. Any other string goes to
            // Enum.Parse, ignoring case.
            if (cardType == "Outpost")
            {
                cards = cards.Where(gc => gc.def.cardType == CardType.Base && gc.def.isOutpost);
            }
            else if (cardType == "ShipOrBase")
            {
                cards = cards.Where(gc => gc.def.cardType == CardType.Ship || gc.def.cardType == CardType.Base);
            }
            else 
            {
                var ct = (CardType)Enum.Parse(typeof(CardType), cardType, true);
                cards = cards.Where(gc => gc.def.cardType == ct);
            }
        }


        if (includeDuals)
        {
            // Each card yields one key: its own faction name if it has one faction, or a dual name
            // from its first two distinct factions if it has two. With three or more, it yields
            // that dual name plus the last faction's name. Cards of X, of Y, and a dual X/Y card
            // thus count 3, where the branch below counts 2.
            return cards.SelectMany(c => {
                var fs = c.def.factions.Concat(c.addFactions).Distinct();
                if (fs.Count() > 1)
                {
                    if (fs.Count() > 2)
                    {
                        return new List<string> {StarRealmsFaction.GetDualFactionName(fs.ElementAt(0), fs.ElementAt(1)), fs.Last().mFaction};
                    }
                    else
                    {
                        return new List<string> {StarRealmsFaction.GetDualFactionName(fs.ElementAt(0), fs.ElementAt(1))};
                    }
                }
                else
                {
                    return new List<string> { fs.First().mFaction };
                }
            }).Distinct().Where(f => f != StarRealmsFaction.Unaligned.mFaction).Count();
        }
        else
        {
            // Both printed factions and added factions count, deduplicated across all cards, with
            // Unaligned excluded.
            return cards.SelectMany(c => c.def.factions.Concat(c.addFactions)).Distinct().Where(f => f != StarRealmsFaction.Unaligned).Count();
        }

    }

    public static bool CampaignAcquireToHandUsedThisTurn(GameState game)
    {
        return game.Campaign.AcquireToHandUsedThisTurn;
    }

    public static void AddTempFaction(GameCard card, string fac)
    {
        card.AddTempFaction(StarRealmsFaction.Parse(fac), true);
    }

    public static void AddGlobalAlly(GameState game, string faction)
    {
        game.GlobalAlly.Add(StarRealmsFaction.Parse(faction));
    }

    public static bool ScrappingAcceptable(GameState game)
    {
        // True when cards costing under 3 are at least as many as cards costing over 3 among all
        // the player's cards. Cost-3 cards count on neither side; 4 cheap and 4 costly gives true.
        return game.CurrentPlayer.AllCards.Where(c => c.def.tradeCost < 3).Count() >= game.CurrentPlayer.AllCards.Where(c => c.def.tradeCost > 3).Count();
    }

    public static void CreateRandomShipIntoPlay(GameState game, string faction = "", string cardType = "", int minCost = -1, int maxCost = -1, bool scrapOnDiscard = false, params string[] includeSets)
    {
        SelectedExpansions exps;
        // Named sets limit the pool; with none given, SelectedExpansions(-1) is used.
        if (includeSets.Length > 0)
        {        
           exps = new SelectedExpansions(includeSets);
        }
        else 
        {
            exps = new SelectedExpansions(-1);
        }

        List<GameCardDef> cards = new List<GameCardDef>();
        foreach (StarRealmsExpansion exp in exps.Expansions)
        {
            // The pool is built from the definitions that are keys of each expansion's dictionary.
            cards.AddRange(CardDefs.Instance.GetExpansionDictionary(exp).Keys.ToList());
        }
            
        

        if (!string.IsNullOrEmpty(faction))
        {
            var fac = StarRealmsFaction.Parse(faction);
            cards = cards.Where(gc => gc.IsFaction(fac)).ToList();
        }

        if (!string.IsNullOrEmpty(cardType))
        {
            var ct = (CardType)Enum.Parse(typeof(CardType), cardType, true);
            cards = cards.Where(gc => gc.cardType == ct).ToList();
        }
        // A value of -1 for minCost or maxCost leaves that bound off. Both bounds are inclusive.
        if (minCost != -1)
        {
            cards = cards.Where(gc => gc.tradeCost >= minCost).ToList();
        }
        if (maxCost != -1)
        {
            cards = cards.Where(gc => gc.tradeCost <= maxCost).ToList();
        }

        // Shuffling with game.Random draws from the game's own random source. Single throws if the
        // filters left no definition.
        CardUtils.Shuffle(cards, game.Random);
        var def = cards.Take(1).Single();

        CardLoc loc;
        List<GameCard> dest;
        // Bases, gambits and heroes go to permanents under CardLoc.Base, missions go to missions,
        // and anything else goes to played.
        switch (def.cardType)
        {
            case CardType.Base:
            case CardType.Gambit:
            case CardType.Hero:
                loc = CardLoc.Base;
                dest = game.CurrentPlayer.mPermanents;
                break;
            case CardType.Mission:
                loc = CardLoc.Missions;
                dest = game.CurrentPlayer.mMissions;
                break;
            default:
                loc = CardLoc.Played;
                dest = game.CurrentPlayer.played;
                break;
        }

        var card = game.CreateCardIntoGame(def.name, game.CurrentPlayer, dest, loc);
        // The flag is set before ProcessPlayCard so it is already on the card while its play is
        // processed.
        card.scrapOnDiscard = scrapOnDiscard;
        game.ProcessPlayCard(card, CardAbilityInputMap.Empty, true);
    }

    public static bool CurrentPlayerHasMinCombat(GameState game, int minCombat)
    {
        return game.CurrentPlayer.combat >= minCombat;
    }

    public static bool NCardsInPlay(GameState game, int n, string cardType = "", string faction = "")
    {
        // Applies the same type filter as NumDiffFactionsInPlay, then an optional faction filter
        // on the definition. This counts cards, not factions.
        IEnumerable<GameCard> cards = game.CurrentPlayer.Permanents.Concat(game.CurrentPlayer.Played);
        if (! string.IsNullOrEmpty(cardType))
        {
            if (cardType == "Outpost")
            {
                cards = cards.Where(gc => gc.def.cardType == CardType.Base && gc.def.isOutpost);
            }
            else if (cardType == "ShipOrBase")
            {
                cards = cards.Where(gc => gc.def.cardType == CardType.Ship || gc.def.cardType == CardType.Base);
            }
            else 
            {
                var ct = (CardType)Enum.Parse(typeof(CardType), cardType, true);
                cards = cards.Where(gc => gc.def.cardType == ct);
            }
        }

        if (! string.IsNullOrEmpty(faction))
        {
            var fac = StarRealmsFaction.Parse(faction);
            cards = cards.Where(gc => gc.def.IsFaction(fac));
        }

        return cards.Count() >= n;
    }

    public static bool CheckOncePerTurnAbility(GameState game, string id)
    {
        return game.Campaign.CheckOncePerTurnAbility(id);
    }

    public static bool OppHasBases(GameState game)
    {
        // Only the opponent's permanents whose definition is a base count.
        return game.OppPlayer(game.currentPlayer).Permanents.Where(c => c.def.IsBase).Count() > 0;
    }

    public static void MoveCard(GameState game, GameCard card, string newLoc, string reason, string newOwner = "", bool resetCard = false)
    {
        // Both names are parsed case-sensitively, unlike the card-type parsing above.
        CardLoc loc = (CardLoc)Enum.Parse(typeof(CardLoc), newLoc);
        CardMovedReason r = (CardMovedReason)Enum.Parse(typeof(CardMovedReason), reason);
        GamePlayer o = null;
        // "self" gives the current player and, for the four acquire reasons only, records the
        // acquisition and each printed faction in the tracker. "opp" gives the opponent. Any other
        // string passes a null owner to game.MoveCard and records nothing.
        if (newOwner == "self")
        {
            o = game.currentPlayer;
            if (r == CardMovedReason.Acquire || r == CardMovedReason.AcquireToHand || r == CardMovedReason.AcquireTopDeck || r == CardMovedReason.AcquireToPlay)
            {
                game.Tracker.TrackAcquireCard(card);
                foreach(StarRealmsFaction f in card.def.factions)
                    game.Tracker.FactionsAcquiredThisTurn.Add(f);

            }
        }
        if (newOwner == "opp")
        {
            o = game.OppPlayer(game.currentPlayer);
        }
        game.MoveCard(card, loc, r, o, resetCard);
    }

    public static void DefaultAcquire(GameState game, GameCard card, CardLoc dest, CardMovedReason reason)
    {
        // Moves the card to dest under the current player without resetting it.
        game.MoveCard(card, dest, reason, game.currentPlayer, false);
    }

    public static int DamageDealtThisTurn(GameState game)
    {
        return game.Tracker.CombatDealtInThisTurn;
    }

    public static bool GreaterAuthorityThanOpp(GameState game)
    {
        return game.currentPlayer.authority > game.OppPlayer(game.currentPlayer).authority;
    }

    public static bool AbilityHolderAllyTriggered(CardAbilityHolder effect, string faction)
    {
        // Only holders triggered by Ally whose allies include the faction report their
        // IsAllyTriggered state. Every other holder gives false.
        if (effect.trigger == CardAbilityTrigger.Ally)
        {
            var f = StarRealmsFaction.Parse(faction);
            if (effect.allies.Contains(f))
            {
                return effect.IsAllyTriggered;
            }
        }
        return false;
    }
    

    public static bool CardIsInLoc(GameCard card, string cardLoc)
    {
        // The location name is parsed case-sensitively.
        return card.loc == (CardLoc)Enum.Parse(typeof(CardLoc), cardLoc);
    }

    public static void PlayCard(GameCard card)
    {
        GameState game = card.game;
        // Ships move to Played and every non-ship moves to Base, with a null owner. The move
        // happens before ProcessPlayCard.
        if (card.def.IsShip)
        {
            game.MoveCard(card, CardLoc.Played, CardMovedReason.PlayShip, null, false);           
        }
        else
        {
            game.MoveCard(card, CardLoc.Base, CardMovedReason.PlayBase, null, false);
        }
        game.ProcessPlayCard(card, CardAbilityInputMap.Empty, true);
    }

    public static void RandomlyAssignLoyalties(GameState game)
    {
        foreach(GamePlayer player in game.players)
        {
            // Each player draws independently from game.rand, so two players can get the same
            // loyalty.
            player.loyalty = StarRealmsFaction.MAIN_FACTIONS[game.rand.Range(4)];
        }
    }

    public static void AddAcquireEffect(GameState game, string acquireFilter, string forceDestination)
    {
        // Both strings are enum names parsed case-sensitively; the resulting effect is handed to
        // the game.
        var filter = (AcquireEffectFilter)Enum.Parse(typeof(AcquireEffectFilter), acquireFilter);
        var dest = (CardLoc)Enum.Parse(typeof(CardLoc), forceDestination);
        game.AddAcquireEffect(new AcquireEffect(filter, dest));
    }

    public static void AcquireCheapestCardFree(GameState game)
    {
        GameCard cheapest = null;
        foreach(GameCard card in game.CenterRowCardList)
        {
            // The strict less-than keeps the earliest card among ties for the lowest cost. An
            // empty row leaves cheapest null, and nothing happens.
            if (cheapest == null || card.def.tradeCost < cheapest.def.tradeCost)
            {
                cheapest = card;
            }
        }
        if (cheapest != null)
        {
            game.ActionTaker.ShowMessage("Smuggling " + cheapest.def.name, null, GameMessageType.Normal);
            game.AcquireCard(cheapest, 0, null, false);
        }
    }

    public static void AcquireToLocIndex(GameState game, GameCard card, CardLoc dest, CardMovedReason reason, int idx)
    {
        // The card is detached from its old place before the new loc and owner are set. It always
        // goes to the current player.
        card.NullLoc();

        card.loc = dest;
        card.owner = game.currentPlayer;
        // Inserts at idx in the owner's matching list, so idx must lie between 0 and that list's
        // count or Insert throws. Null leaves the card in no list, and other locations throw.
        switch (card.loc)
        {
            case CardLoc.Discard:
                card.owner.discard.Insert(idx, card);
                break;
            case CardLoc.Base:
                card.owner.mPermanents.Insert(idx, card);
                break;
            case CardLoc.Deck:
                card.owner.deck.Insert(idx, card);
                break;
            case CardLoc.Hand:
                card.owner.hand.Insert(idx, card);
                break;
            case CardLoc.Played:
                card.owner.played.Insert(idx, card);
                break;
            case CardLoc.Null:
                break;
            default:
                throw new InvalidOperationException("Invalid loc " + card.loc.ToString());
        }
        // Listeners are notified only after the card sits in its new list.
        game.NotifyCardMoved(card, reason);
    }

    public static void DiscountHighestCards(GameState game, int discount = 1, int min = 0)
    {
        // Stores min as the campaign's minimum acquire cost before discounting.
        game.Campaign.AcquireMinCost = min;
        var cards = game.GetCenterRowCardList;
        // Max throws if the center row is empty.
        int maxCost = cards.Max(gc => game.GetAcquireCost(gc));
        foreach(GameCard gc in cards)
        {
            int cost = game.GetAcquireCost(gc);
            // Every card tied at the highest acquire cost above min gets counters, capped at cost
            // minus min. For example, cost 5, min 2 and discount 4 adds 3.
            if (cost == maxCost && cost > min)
            {
                gc.discountCounters += Math.Min(discount, cost - min);
            }
        }
    }

}
