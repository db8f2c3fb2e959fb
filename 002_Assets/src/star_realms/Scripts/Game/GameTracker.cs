/*
 * Keeps per-game statistics for GameState: callers report plays, acquisitions, purchases, trade
 * and authority, and the tracker files played and acquired cards by turn number, counts card type
 * and faction pairs, and turns per-turn counters into maxima. A maximum is updated either when its
 * counter is set through a property setter, or when Turn changes, which folds the turn's scrap
 * counts into stored maxima before clearing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Counts what happens in a game for the achievements. GameState resets the per-turn values at the
// end of a turn; the tracker keeps the running maxima over all turns.
public class GameTracker
{
	/// <summary>
	/// A dictionary key pairing a card type with one faction; Equals and GetHashCode give it value
	/// equality, so counts for the same pair meet in one entry.
	/// </summary>
	public class CardTypeFaction
	{
		public CardType cardType;
		public StarRealmsFaction faction;

		public CardTypeFaction(CardType t, StarRealmsFaction f)
		{
			cardType = t;
			faction = f;
		}

		public override bool Equals(object obj)
		{
			var o = obj as CardTypeFaction;
			return o != null && o.cardType == cardType && Equals(o.faction, faction);
		}

		public override int GetHashCode()
		{
			// XOR of the two hashes: equal pairs always give equal hashes, which Dictionary needs.
			return cardType.GetHashCode() ^ faction.GetHashCode();
		}
	}

	GameState game;
	int mTurn;
	int mCombatGained;
	int mTradeGained;
	HashSet<StarRealmsFaction> mFactionsAcquired = new HashSet<StarRealmsFaction>();
	Dictionary<int, List<GameCard>> mPlayedByTurn = new Dictionary<int, List<GameCard>>();
	Dictionary<int, List<GameCard>> mAcquiredByTurn = new Dictionary<int, List<GameCard>>();
	List<GameCard> mPurchased = new List<GameCard>();
	Dictionary<string, int> mMaxScrapped = new Dictionary<string, int>();
	Dictionary<CardLoc, int> mMaxLocScrapped = new Dictionary<CardLoc, int>();

	public GameTracker(GameState gs)
	{
		game = gs;
	}

	// a new turn folds the turn's scrap counts into their maxima
	public int Turn
	{
		get { return mTurn; }
		// Folding must come before Clear, or the finished turn's counts would be lost; setting
		// Turn, even to the same number, folds and clears.
		set
		{
			FoldMax(CardsScrappedInThisTurn, mMaxScrapped);
			FoldMax(CardLocScrappedInThisTurn, mMaxLocScrapped);
			CardsScrappedInThisTurn.Clear();
			CardLocScrappedInThisTurn.Clear();
			mTurn = value;
		}
	}

	public string Level { get { return game.LevelStr; } }
	public List<GameCard> CardsInCenterRow { get { return game.CenterRowCardList; } }
	public int MainDeckCount { get { return game.mainDeck.Count; } }

	public int LastHitDamage;
	public int TotalScrapHandDiscard;
	public int BasesScrappedInPlay;
	public int BasesDestroyedWithoutCombat;
	public int TurnThatPlayedGambit = -1;
	public int AuthCameFromBases;
	public int TradeCameFromBases;

	public int BasesPlayedInThisTurn;
	public int ShipsPlayedInThisTurn;
	public int AddDrawnCardsThisTurn;
	public int AdditionalDrawnCards;
	public int BasesDestroyedInThisTurn;
	public int MaxBasesDestroyedInOneTurn;
	public int OppDiscardsInThisTurn;
	public int MaxOppDiscardsInOneTurn;
	public int AllyAbilitiesInThisTurn;
	public int MaxAllyAbilitiesInOneTurn;
	public int AuthorityGainedInThisTurn;
	public int MaxAuthorityGainedInOneTurn;
	public int CombatDealtInThisTurn;
	public int MaxCombatDealtInOneTurn;
	public int MaxBaseFactionsPlayedInOneTurn;
	public int MaxBaseFactionsInPlayInOneTurn;
	public int MaxCombatGainedInOneTurn;
	public int MaxTradeGainedInOneTurn;
	public int MaxFactionsAcquiredInOneTurn;

	public int CombatGainedInThisTurn
	{
		get { return mCombatGained; }
		set
		{
			mCombatGained = value;
			MaxCombatGainedInOneTurn = Math.Max(MaxCombatGainedInOneTurn, value);
		}
	}

	public int TradeGainedInThisTurn
	{
		get { return mTradeGained; }
		set
		{
			mTradeGained = value;
			MaxTradeGainedInOneTurn = Math.Max(MaxTradeGainedInOneTurn, value);
		}
	}

	public HashSet<StarRealmsFaction> FactionsAcquiredThisTurn
	{
		get { return mFactionsAcquired; }
		set
		{
			// Before the set is replaced, the outgoing set's size is taken into the maximum, so a
			// turn's faction count survives the swap.
			MaxFactionsAcquiredInOneTurn = Math.Max(MaxFactionsAcquiredInOneTurn, mFactionsAcquired.Count);
			mFactionsAcquired = value;
		}
	}

	public HashSet<StarRealmsFaction> BaseFactionsPlayed = new HashSet<StarRealmsFaction>();
	public HashSet<StarRealmsFaction> BaseFactionsPlayedThisTurn = new HashSet<StarRealmsFaction>();
	public HashSet<StarRealmsFaction> BaseFactionsInPlayThisTurn = new HashSet<StarRealmsFaction>();
	public HashSet<string> ShipFactionsPlayedThisTurn = new HashSet<string>();
	public HashSet<string> StealthTowerCopiedBases = new HashSet<string>();
	public int StealthTowerCopies { get { return StealthTowerCopiedBases.Count; } }

	public List<GameCard> ScrappedCards = new List<GameCard>();
	public Dictionary<string, int> CardsScrappedInThisTurn = new Dictionary<string, int>();
	public Dictionary<CardLoc, int> CardLocScrappedInThisTurn = new Dictionary<CardLoc, int>();
	public Dictionary<CardTypeFaction, int> CardsAcquiredInThisTurn = new Dictionary<CardTypeFaction, int>();
	public Dictionary<CardTypeFaction, int> TypeAndFactionPlayedInThisTurn = new Dictionary<CardTypeFaction, int>();

	static void FoldMax<T>(Dictionary<T, int> current, Dictionary<T, int> max)
	{
		foreach (var kv in current)
		{
			int m;
			// Keeps the larger value per key: max {X:2} and current {X:3, Y:1} give {X:3, Y:1}.
			max[kv.Key] = max.TryGetValue(kv.Key, out m) ? Math.Max(m, kv.Value) : kv.Value;
		}
	}

	static void Count(Dictionary<CardTypeFaction, int> dict, GameCard gc)
	{
		// One count per faction of the card: a card with two factions adds 1 under both pairs, a
		// card with none adds nothing.
		foreach (var f in gc.def.factions)
		{
			var key = new CardTypeFaction(gc.def.cardType, f);
			int v;
			dict[key] = dict.TryGetValue(key, out v) ? v + 1 : 1;
		}
	}

	static void Add(Dictionary<int, List<GameCard>> byTurn, int turn, GameCard gc)
	{
		List<GameCard> list;
		// Creates the turn's list on first use, so turns with nothing tracked have no entry.
		if (!byTurn.TryGetValue(turn, out list))
		{
			list = new List<GameCard>();
			byTurn[turn] = list;
		}
		list.Add(gc);
	}

	static int MaxInOneTurn(Dictionary<int, List<GameCard>> byTurn, Func<GameCard, bool> filter)
	{
		// DefaultIfEmpty(0) gives 0 before any card is tracked, where Max on an empty sequence
		// would throw.
		return byTurn.Values.Select(l => l.Count(filter)).DefaultIfEmpty(0).Max();
	}

	public void TrackAcquireCard(GameCard gc)
	{
		Count(CardsAcquiredInThisTurn, gc);
		// Files the card under the current Turn, so Turn must be set before that turn's cards are
		// tracked.
		Add(mAcquiredByTurn, Turn, gc);
	}

	public void TrackPurchasedCard(GameCard gc)
	{
		mPurchased.Add(gc);
		// Takes the current faction set's size into the maximum at each purchase, besides the
		// setter doing so.
		MaxFactionsAcquiredInOneTurn = Math.Max(MaxFactionsAcquiredInOneTurn, FactionsAcquiredThisTurn.Count);
	}

	public void TrackPlayedCard(GameCard gc)
	{
		Count(TypeAndFactionPlayedInThisTurn, gc);
		Add(mPlayedByTurn, Turn, gc);
	}

	public void TrackTradeGainedThisTurn(GameState gs, GameCard gc, int v)
	{
		// Goes through the setter, so the per-turn maximum updates too; only trade from a base in
		// a single-player human game adds to TradeCameFromBases.
		TradeGainedInThisTurn += v;
		if (gc != null && gc.def.IsBase && gs.IsSinglePlayerHuman)
		{
			TradeCameFromBases += v;
		}
	}

	public void TrackAuthFromBase(GameCard gc, int v)
	{
		// Same base and single-player test, but on the tracker's own game rather than on a passed
		// state.
		if (gc != null && gc.def.IsBase && game.IsSinglePlayerHuman)
		{
			AuthCameFromBases += v;
		}
	}

	// cards bought in the game
	public int GetCardCount(Func<GameCard, bool> filter)
	{
		// Counts only cards reported through TrackPurchasedCard.
		return mPurchased.Count(filter);
	}

	public int GetMaxPlayedInOneTurn()
	{
		// These all scan every tracked turn and return the busiest turn's count for their filter,
		// e.g. turns with 3 and 5 matching cards give 5.
		return MaxInOneTurn(mPlayedByTurn, gc => true);
	}

	public int GetMaxCardTypePlayedInOneTurn(CardType t)
	{
		return MaxInOneTurn(mPlayedByTurn, gc => gc.def.cardType == t);
	}

	public int GetMaxFactionPlayedInOneTurn(StarRealmsFaction f)
	{
		return MaxInOneTurn(mPlayedByTurn, gc => gc.def.IsFaction(f));
	}

	public int GetMaxCardTypeAndFactionPlayedInOneTurn(CardType t, StarRealmsFaction f)
	{
		return MaxInOneTurn(mPlayedByTurn, gc => gc.def.cardType == t && gc.def.IsFaction(f));
	}

	public int GetMaxAcquiredInOneTurn()
	{
		return MaxInOneTurn(mAcquiredByTurn, gc => true);
	}

	public int GetMaxCardTypeAcquiredInOneTurn(CardType t)
	{
		return MaxInOneTurn(mAcquiredByTurn, gc => gc.def.cardType == t);
	}

	public int GetMaxFactionAcquiredInOneTurn(StarRealmsFaction f)
	{
		return MaxInOneTurn(mAcquiredByTurn, gc => gc.def.IsFaction(f));
	}

	public int GetMaxCardTypeAndFactionAcquiredInOneTurn(CardType t, StarRealmsFaction f)
	{
		return MaxInOneTurn(mAcquiredByTurn, gc => gc.def.cardType == t && gc.def.IsFaction(f));
	}

	// a card name, or "any"
	public int GetMaxScrappedInOneTurn(string card)
	{
		int now, max;
		// The current turn is not folded until Turn changes, so both values are read and a missing
		// key gives 0. With a stored maximum of 2 and 3 scrapped so far this turn, it returns 3.
		CardsScrappedInThisTurn.TryGetValue(card, out now);
		mMaxScrapped.TryGetValue(card, out max);
		return Math.Max(now, max);
	}

	public int GetMaxCardLocScrappedInOneTurn(CardLoc loc)
	{
		int now, max;
		CardLocScrappedInThisTurn.TryGetValue(loc, out now);
		mMaxLocScrapped.TryGetValue(loc, out max);
		return Math.Max(now, max);
	}
}
