/*
 * Holds and advances the whole state of a two-player deck-building card game: the trade deck, the
 * five-slot center row, the explorer row, both players and a map from card id to card. Game
 * actions such as playing, acquiring, attacking, scrapping and ending a turn change this state
 * directly and report each visible change to ActionTaker, which callers drain through
 * RetrieveViewActions. Pending card effects wait in the current player's abilityEffects list, and
 * ProcessAfterAction resolves those needing no input, then fires action and ally triggers and
 * auto-completes missions, so many public actions end by calling it. The CampaignSetter in
 * mCampaignSetting is consulted for costs, card destinations and turn hooks, and must be assigned
 * before play because many methods dereference it. Lua closures can register callbacks, and
 * GameTracker gathers per-turn statistics that EndTurn folds into maxima and resets.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using com.belvaro;
using MoonSharp.Interpreter;
using Qualenia.Xml;
using qualenia.Functional;

/// <summary>
/// Exactly two players are assumed throughout: players is a fixed two-slot array and opponent
/// lookups pick whichever slot is not the given player.
/// </summary>
public class GameState : IGameState {

	/// <summary>
	/// The tracker and action taker both receive this instance, so they must be built here before
	/// any card is created or moved; the hook lists start empty so Lua registration can append to
	/// them.
	/// </summary>
	public GameState(){
		Tracker = new GameTracker(this);
		ActionTaker = new ViewActionTaker(this);
		Actions = new List<ViewAction>();

		TradeGainedActions = new List<Action<int>>();
		CombatGainedActions = new List<Action<int>>();
		AuthGainedActions = new List<Action<int>>();

		EndTurnActions = new List<Action>();
		AllyActions = new List<Action<StarRealmsFaction>>();
	}
	/// <summary>
	/// Indexed both by position and, in RcvSetPlayerVar and DiscardPlayerCards, by PlayerId, so a
	/// player's id is expected to match its slot.
	/// </summary>
	public GamePlayer[] players = new GamePlayer[2];
	public GameMode mGameMode;

	public int OnlineGameId {get;set;}

	public List<GameCard> mainDeck = new List<GameCard>();
	/// <summary>
	/// Slots can be null when the trade deck runs dry; RotateCenterRow shifts cards left and
	/// RefillCenterRow fills the first null slot.
	/// </summary>
	public GameCard[] centerRow = new GameCard[5];
	public List<GameCard> explorerRow = new List<GameCard>();
	public bool missionActivatedThisTurn {get;set;}
	/// <summary>
	/// Read-through to the tracker counter that ProcessPlayCard increments and EndTurn zeroes.
	/// </summary>
	public int BasesPlayedThisTurn { get { return Tracker.BasesPlayedInThisTurn; } }
	public ViewActionTaker ActionTaker {get;set;}

	public List<ViewAction> Actions {get;set;}
	/// <summary>
	/// Hands back the queued view actions and starts a fresh queue so each action is delivered
	/// once; when nothing is queued the live, empty list itself is returned rather than a copy.
	/// </summary>
	public List<ViewAction> RetrieveViewActions(){
		if(Actions.Count == 0){
			return Actions;
		}
		List<ViewAction> ret = new List<ViewAction>();
		ret.AddRange(Actions);
		Actions = new List<ViewAction>();
		return ret;
	}
	public bool usingMissions;

	/// <summary>
	/// Counts cards scrapped from hand or discard in the current turn (see TrackScrappedCard);
	/// EndTurn resets it to zero.
	/// </summary>
	public int PendingScrapHandDiscard;


	public GamePlayer currentPlayer;

	public GamePlayer CurrentPlayer{get{return currentPlayer;}}

	public string LevelStr{get;set;}
	public string StartLevel;
	/// <summary>
	/// Strips a leading "levels/" prefix, which is seven characters long: "levels/alpha" becomes
	/// "alpha", while a string without the prefix comes back unchanged. LevelStr must be non-null.
	/// </summary>
	public string LevelStrShort{get{
		if(LevelStr.StartsWith("levels/")){
			return LevelStr.Substring(7);
		}
		return LevelStr;
	}}

	public string StartChapter;
	public CampaignSetter mCampaignSetting;

	public IEnumerable<StarRealmsFaction> GlobalAllies{get{
		return GlobalAlly;
	}}

	public List<GameCard> ExplorerRow{get{
		return explorerRow;
	}}

	public GameTracker Tracker {get;set;}

	public com.belvaro.QualeniaRandom Random{get{return rand;}}
	public com.belvaro.QualeniaLog Logger{get{return mLogger;}}
	public SelectedExpansions StartExpansions = new SelectedExpansions();



	/// <summary>
	/// Every card created through CreateCard or ReplaceCard is registered here by id; FindCard
	/// reads it and GetNextCardId scans its keys.
	/// </summary>
	private Dictionary<int,GameCard> mCardMap = new Dictionary<int, GameCard>();
	public List<AcquireEffect> acquireEffects = new List<AcquireEffect>();
	/// <summary>
	/// Each entry takes a card and the cost so far and returns a new cost; GetAcquireCost applies
	/// them in insertion order, and EndTurn clears them.
	/// </summary>
	public List<Func<GameCard,int,int>> acquireCostEffects = new List<Func<GameCard,int,int>>();
	public List<Action<int>> TradeGainedActions;
	public List<Action<int>> CombatGainedActions;
	public List<Action<int>> AuthGainedActions;
	public List<Action> EndTurnActions;
	public List<Action<StarRealmsFaction>> AllyActions;

	/// <summary>
	/// Number of cards of each main faction played this turn, filled by
	/// IncrementPlayedFactionCountThisTurn and cleared in EndTurn.
	/// </summary>
	Dictionary<StarRealmsFaction,int> factionsPlayedThisTurnCount = new Dictionary<StarRealmsFaction, int>();
	/// <summary>
	/// Factions whose ally abilities trigger for every card this turn; passed to AllyLogic in
	/// TriggerAlly and cleared in EndTurn.
	/// </summary>
	public HashSet<StarRealmsFaction> GlobalAlly = new HashSet<StarRealmsFaction>();

	public com.belvaro.QualeniaRandom rand = new com.belvaro.QualeniaRandom();
	public com.belvaro.QualeniaLog mLogger = QualeniaLogger.GetLog("gamestate");

	/// <summary>
	/// HandleCrisisEvent adds this value to extraBonusTime once per crisis event handled, so two
	/// events add 6 with the default of 3.
	/// </summary>
	public int baseActionTime = 3;
	public int extraBonusTime = 0;

	/// <summary>
	/// Starts at 1, so the first id handed out by NextAbilityInstanceId is 1 and the counter then
	/// reads 2.
	/// </summary>
	private int mNextAbilityInstanceId = 1;

	public const int GambitsDealtToEachPlayer = 2;
	public const int MissionsDealtToEachPlayer = 3;


	/// <summary>
	/// Post-increment: returns the current id and advances the counter, so successive calls give 1,
	/// 2, 3 from a fresh state.
	/// </summary>
	public int NextAbilityInstanceId(){
		return mNextAbilityInstanceId++;
	}
	public int PeekNextAbilityInstanceId(){
		return mNextAbilityInstanceId;
	}
	/// <summary>
	/// Lets a caller rewind or advance the counter, for example to reproduce the same id sequence;
	/// ids issued earlier are not checked for reuse.
	/// </summary>
	public void ResetNextAbilityInstanceId(int abid){
		mNextAbilityInstanceId = abid;
	}

	public bool IsPassAndPlay { get { return mGameMode == GameMode.PassAndPlay; } }

	public bool IsSinglePlayerGame{ get { return mGameMode == GameMode.SinglePlayer; } }
	public CampaignSetter Campaign {get{ return mCampaignSetting;}}
	/// <summary>
	/// Any argument that is not players[0], including null or a player outside the array, yields
	/// players[0].
	/// </summary>
	public GamePlayer OppPlayer(GamePlayer pl)
	{
		return pl == players[0] ? players[1] : players[0];
	}

	public GamePlayer GetOppPlayer(GamePlayer pl){
		return OppPlayer(pl);
	}

	/// <summary>
	/// Returns null when no player carries the given id.
	/// </summary>
	public GamePlayer GetPlayer(int playerId){
		return players.FirstOrDefault(p=>p.PlayerId == playerId);
	}

	/// <summary>
	/// Same rule as OppPlayer applied to currentPlayer: whichever slot does not hold the current
	/// player.
	/// </summary>
	public GamePlayer NextPlayer
	{
		get
		{
			return currentPlayer == players[0] ? players[1] : players[0];
		}
	}

	public bool IsSinglePlayerHuman{ get { return mGameMode == GameMode.SinglePlayer && currentPlayer == HumanPlayer; } }
	public bool IsSinglePlayerAi{ get { return mGameMode == GameMode.SinglePlayer && currentPlayer == AiPlayer; } }
	/// <summary>
	/// Throws unless the mode is SinglePlayer; the human is whichever of the two players has IsAi
	/// false, checking slot 0 first.
	/// </summary>
	public GamePlayer HumanPlayer
	{
		get
		{
			if (!IsSinglePlayerGame)
			{
				throw new InvalidOperationException();
			}

			return players[0].IsAi ? players[1] : players[0];
		}
	}
	/// <summary>
	/// Mirror of HumanPlayer: throws outside single-player mode and returns the slot marked IsAi,
	/// falling back to slot 1.
	/// </summary>
	public GamePlayer AiPlayer
	{
		get
		{
			if (mGameMode != GameMode.SinglePlayer)
			{
				throw new InvalidOperationException();
			}

			return players[0].IsAi ? players[0] : players[1];
		}
	}
	public bool IsOnlineGame { get { return mGameMode == GameMode.MultiHost || mGameMode == GameMode.MultiClient; } }
	public bool IsRaidGame {get;set;}
	public bool IsScenario {get;set;}

	public void SetTimeoutWinner(GamePlayer pl){
		timeoutWinner = pl;
	}

	/// <summary>
	/// Authority decides first: if players[0] is at 0 or below, players[1] wins even when both are
	/// at 0. Otherwise a timeout winner takes precedence over a mission winner, and null means the
	/// game is still running.
	/// </summary>
	public GamePlayer Winner
	{
		get
		{
			if (players[0].authority <= 0)
			{
				return players[1];
			}
			else if (players[1].authority <= 0)
			{
				return players[0];
			}
			else
			{
				return timeoutWinner ?? missionWinner;
			}
		}
	}

	public GamePlayer missionWinner;
	public GamePlayer timeoutWinner;

	/// <summary>
	/// Derived entirely from Winner, so setting authority to 0, a timeout winner or a mission
	/// winner all end the game.
	/// </summary>
	public bool IsEnded{ get { return Winner != null; } }

	/// <summary>
	/// Builds a new list of the occupied center-row slots in slot order; empty slots are skipped,
	/// so indices in the result need not match slot numbers.
	/// </summary>
	public List<GameCard> CenterRowCardList
	{
		get
		{
			var ret = new List<GameCard>();
			for (int i = 0; i < centerRow.Length; ++i)
			{
				if (centerRow[i] != null)
				{
					ret.Add(centerRow[i]);
				}
			}

			return ret;
		}
	}

	public List<GameCard> GetCenterRowCardList{get{return CenterRowCardList;}}

	/// <summary>
	/// Order is explorer row, center row, then each player's cards; FindNamedCard relies on this as
	/// its last fallback.
	/// </summary>
	public IEnumerable<GameCard> AllCards
	{
		get
		{
			return explorerRow.Concat(CenterRowCardList).Concat(players[0].AllCards).Concat(players[1].AllCards);
		}
	}


	public void AllocateAbilityId(CardAbility ab)
	{
		ab.AbilityInstanceId = NextAbilityInstanceId();
	}

	/// <summary>
	/// Ids are one above the largest key in use, never below 101: an empty map gives 101, keys {5,
	/// 120, 130} give 131. Each call scans every key.
	/// </summary>
	private int GetNextCardId()
	{
		var max = 100;
		foreach (var k in mCardMap.Keys)
		{
			if (k > max)
			{
				max = k;
			}
		}
		return max + 1;

	}
	/// <summary>
	/// A negative cardid asks for a fresh id. The definition comes from the CardDefs singleton by
	/// name, and a missing name throws. A duplicate id throws after the card has already been added
	/// to dest.
	/// </summary>
	public GameCard CreateCard(GamePlayer owner, int cardid, List<GameCard> dest, string name, CardLoc loc)
	{
		if (cardid < 0)
		{
			cardid = GetNextCardId();
		}

		var def = CardDefs.Instance.GetDef(name);
		if (def == null)
		{
			throw new NullReferenceException("Unable to find def for " + name);
		}

		var gc = new GameCard(this, cardid, owner, def);
		gc.loc = loc;
		if(dest != null){
			dest.Add(gc);
		}
		if (mCardMap.ContainsKey(cardid))
		{
			throw new Exception("Game State is inconsistent: " + cardid + " is already defined");
		}
		mCardMap[cardid] = gc;

		return gc;
	}

	/// <summary>
	/// Each copy gets its own fresh id; qty of zero or less creates nothing.
	/// </summary>
	public void CreateCards(GamePlayer owner, List<GameCard> dest, int qty, string name, CardLoc loc)
	{
		for (int i = 0;i < qty; ++i)
		{
			CreateCard(owner, -1, dest, name, loc);
		}
	}

	/// <summary>
	/// Same as CreateCard with a fresh id, but also tells the view the card appeared, using
	/// DealMissions for mission cards and Init for the rest.
	/// </summary>
	public GameCard CreateCardIntoGame(string name, GamePlayer owner, List<GameCard> dest, CardLoc loc)
	{
		var gc = CreateCard(owner, -1, dest, name, loc);
		ActionTaker.CardsMoved(new List<GameCard>{gc}, loc == CardLoc.Missions ? CardMovedReason.DealMissions : CardMovedReason.Init);
		return gc;
	}

	/// <summary>
	/// Swaps a card for a new one built from another definition, keeping owner, location and list
	/// position. The old card stays in mCardMap and is kept in ReplacedCards so FindNamedCard can
	/// still locate it by name. Throws if the card is not in its owner's list for its location.
	/// </summary>
	public GameCard ReplaceCard(GameCard c, GameCardDef replace){
		var gc = new GameCard(this, GetNextCardId(), c.owner, replace);

		gc.loc = c.loc;
		var cards = c.owner.GetCards(c.loc);
		var idx = cards.IndexOf(c);
		if (idx < 0)
		{
			throw new InvalidOperationException(c.def.name + " not found in " + c.loc);
		}
		cards[idx] = gc;
		mCardMap[gc.CardId] = gc;

		gc.ResetForPlay();
		ActionTaker.ReplaceCard(c,gc);

		ReplacedCards.Add(c);
		return gc;
	}

	public void DisplayMessage(string title, GameContext ctx){
		ActionTaker.ShowMessage(title, ctx, GameMessageType.Normal);
	}
	public void DisplayMessage(string title, GameMessageType msgType = GameMessageType.Normal){
		ActionTaker.ShowMessage(title, new GameContext(this), msgType);
	}

	/// <summary>
	/// Turns tgt into a copy of another card by keeping its old definition in origDef and giving it
	/// a cloned definition, so later edits do not reach the source card. When a card copies itself,
	/// the before-play ability is dropped from the clone.
	/// </summary>
	public void CopyCard_StealthNeedle(GameCard tgt, GameCard copy, GameContext ctx)
	{
		if (tgt != copy)
		{
			ActionTaker.ShowMessage("Copying " + copy.def.name, ctx, GameMessageType.Normal);
		}
		tgt.origDef = tgt.def;
		tgt.def = copy.def.Clone();
		if (tgt == copy)
		{
			tgt.def.beforePlayAbility = Option<CardAbility>.None;
		}
	}

	/// <summary>
	/// Sequence abilities are flattened into separate effects. With start set, each part is
	/// inserted at the front in turn, so a sequence [A, B] ends up queued as B, A ahead of existing
	/// effects; without start they are appended as A, B.
	/// </summary>
	public void PushEffect(GamePlayer pl, AbilityEffect effect, bool start = false){
		if(effect.Effect is SeqAbility){
			var seqab = effect.Effect as SeqAbility;
			foreach(CardAbility ab in seqab.Abilities){
				PushEffect(pl, new AbilityEffect(ab, effect.Source), start);
			}
			return;
		}
		if(start){
			pl.abilityEffects.Insert(0, effect);
		}else{
			pl.abilityEffects.Add(effect);
		}
	}

	/// <summary>
	/// Resets the card's per-play state before moving it, so it comes back to hand as a fresh card.
	/// </summary>
	public void ReturnToHand(GameCard gc)
	{
		gc.ResetForPlay();
		MoveCard(gc, CardLoc.Hand, CardMovedReason.ReturnToHand);
	}

	public string LogCardString(GameCardDef def)
	{
		var cl = "white";
		return string.Format("<color={0}>{1}</color>", cl, def.name);
	}

	/// <summary>
	/// Every player-variable change funnels through here. The campaign may veto the change or
	/// adjust v through the ref argument. If authority ends at 0 or below, the drop is recorded and
	/// the opponent wins; for example authority going from 5 to -3 records a last hit of 8.
	/// </summary>
	void SetPlayerVar(GamePlayer pl, PlayerVar pv, int v, bool informnet, GameContext ctx)
	{
		if(!mCampaignSetting.IsChangeApplicable(pl,pv,ref v)){
			return;
		}
		int old;
		int cur;
		switch (pv)
		{
			case PlayerVar.Trade:
				old = pl.trade; pl.trade = v; cur = v; break;
			case PlayerVar.Authority:
				old = pl.authority; pl.authority = v; cur = pl.authority; break;
			case PlayerVar.Combat:
				old = pl.combat; pl.combat = v; cur = pl.combat; break;
			case PlayerVar.DiscardAtStart:
				old = pl.discardAtStart; pl.discardAtStart = v; cur = pl.discardAtStart; break;
			default:
				throw new Exception("Invalid Var");
		}
		ActionTaker.PlayerVarChanged(pl, pv, cur, old, ctx);

		if (pl.authority <= 0)
		{
			// Computed from the possibly adjusted v, so a change of any variable that leaves
			// authority at 0 or below also records a value here.
			Tracker.LastHitDamage = old - v;
			ActionTaker.EndGame(GetOppPlayer(pl), EndGameReason.AuthorityWin);
		}
	}

	public void EndGame(GamePlayer winner, EndGameReason reason)
	{
		ActionTaker.EndGame(winner, reason);
	}

	/// <summary>
	/// Takes a slot index rather than a player object and applies the change through the same
	/// campaign check and end-game test as local changes.
	/// </summary>
	public void RcvSetPlayerVar(int playerid, PlayerVar pv, int v, GameContext ctx)
	{
		SetPlayerVar(players[playerid], pv, v, false, ctx);
	}

	void SetPlayerVar(GamePlayer pl, PlayerVar pv, int v, GameContext ctx)
	{
		SetPlayerVar(pl, pv, v, true, ctx);
	}

	public void SetTrade(GamePlayer pl, int v, GameContext ctx = null)
	{
		SetPlayerVar(pl, PlayerVar.Trade, v, ctx);
	}

	public void SetCombat(GamePlayer pl, int v, GameContext ctx = null)
	{
		SetPlayerVar(pl, PlayerVar.Combat, v, ctx);
	}

	public void SetAuthority(GamePlayer pl, int v, GameContext ctx = null)
	{
		SetPlayerVar(pl, PlayerVar.Authority, v, ctx);
	}

	/// <summary>
	/// Adds delta to the pending start-of-turn discard count; ProcessAfterAction turns a positive
	/// count into a discard effect.
	/// </summary>
	public void DiscardAtStart(GamePlayer pl, int delta, GameContext ctx = null)
	{
		SetPlayerVar(pl, PlayerVar.DiscardAtStart, pl.discardAtStart + delta, ctx);
	}

	/// <summary>
	/// Only the exact strings "true" and "false" are accepted; "True" or "1" throws. A missing
	/// attribute yields def.
	/// </summary>
	bool GetBoolAttr(XmlNode node, string attr, bool def)
	{
		if (node.Attributes[attr] != null)
		{
			string s = node.Attributes[attr].Value;
			if (s == "true")
			{
				return true;
			}

			if (s == "false")
			{
				return false;
			}
			throw new Exception("Invalid bool " + s);
		}
		return def;
	}

	/// <summary>
	/// A null node or a missing attribute both yield def.
	/// </summary>
	public string GetXmlAttr(XmlNode node, string attr, string def)
	{
		if(node == null){
			return def;
		}
		if (node.Attributes[attr] != null)
		{
			return node.Attributes[attr].Value;
		}
		return def;
	}

	/// <summary>
	/// Scout, Viper and Explorer are skipped because they are created separately and never come
	/// from this list. Removes up to qty copies one at a time, and stops early once no copy is
	/// left, so asking for 3 when only 1 exists removes 1.
	/// </summary>
	void RemoveFromTradeDeck(string card, int qty)
	{
		if(card == "Scout" || card == "Viper" || card == "Explorer"){
			return;
		}

		for (int qtyRemoved = 0; qtyRemoved < qty; ++qtyRemoved)
		{
			bool removed = false;
			for (int i = 0; i < mainDeck.Count; ++i)
			{
				if (mainDeck[i].def.name == card)
				{
					mainDeck.RemoveAt(i);
					removed = true;
					mLogger.Log("!!! Removed from trade deck " + card);
					break;
				}
			}
			if (!removed)
			{
				break;
			}

		}
	}

	/// <summary>
	/// Each card element gives a name and a qty. With removeFromTradeDeck set, the same number of
	/// copies is taken out of mainDeck so cards placed elsewhere are not duplicated in the trade
	/// deck.
	/// </summary>
	void ParseCards(IEnumerable<XmlElement> parentNode, GamePlayer pl, List<GameCard> dest, CardLoc loc, bool removeFromTradeDeck = true)
	{
		foreach (var cardnode in parentNode)
		{
			var qty = cardnode.GetIntAttribute("qty");
			var name = cardnode.GetRequiredAttribute("name");
			CreateCards(pl, dest, qty, name, loc);
			if (removeFromTradeDeck)
			{
				RemoveFromTradeDeck(name, qty);
			}
		}
	}

	/// <summary>
	/// Builds the trade deck from the listed cards without touching the existing deck contents.
	/// Cards are drawn from the end of mainDeck, so when shuffle is false the list is reversed and
	/// the first listed card becomes the first one drawn.
	/// </summary>
	public void ParseScenarioDeckTradeDeck(XmlElement node){
		ParseCards(node.GetElements("card"), null, mainDeck, CardLoc.MainDeck, false);
		if(node.GetBoolAttribute("shuffle", true)){
			mainDeck.Shuffle(rand);
		}else{
			mainDeck.Reverse();
		}
	}
	/// <summary>
	/// Builds a player from XML with 50 authority by default. Without a deck element the player
	/// gets 8 Scouts and 2 Vipers, shuffled. Listed bases, missions and discard cards are created
	/// and removed from the trade deck; any missions switch usingMissions on and have their first
	/// ability's Lua trigger initialised.
	/// </summary>
	public GamePlayer ParseRaidPlayer(XmlElement node)
	{
		GamePlayer pl = new GamePlayer();
		pl.authority = node.GetIntAttribute("authority", 50);

		var deck = node.GetChildElement("deck");
		if(deck != null){
			ParseCards(deck.GetElements("card"), pl, pl.deck, CardLoc.Deck);
			// As with the trade deck, reversing makes the first listed card the first drawn.
			if(deck.GetBoolAttribute("shuffle", true)){
				pl.deck.Shuffle(rand);
			}else{
				pl.deck.Reverse();
			}
		}else{

			CreateCards(pl, pl.deck, 8, "Scout", CardLoc.Deck);
			CreateCards(pl, pl.deck, 2, "Viper", CardLoc.Deck); 
			pl.deck.Shuffle(rand);
		}

		var bases = node.GetChildElement("bases");
		if (bases != null)
		{
			ParseCards(bases.GetElements("card"), pl, pl.mPermanents, CardLoc.Base);
		}

		var missions = node.GetChildElement("missions");
		if (missions != null)
		{
			usingMissions = true;
			ParseCards(missions.GetElements("card"), pl, pl.mMissions, CardLoc.Missions);
			foreach(var m in pl.mMissions){
				m.Abilities[0].luaTriggerInit(this, m.Abilities[0]);
			}
		}

		var discard = node.GetChildElement("discard");
		if(discard != null){
			ParseCards(discard.GetElements("card"), pl, pl.discard, CardLoc.Discard);
		}

		return pl;
	}


	/// <summary>
	/// Same parsing as ParseRaidPlayer plus player flags, AI type and avatar. Bases with an
	/// on-table override are shown through the action taker straight after parsing. The avatar is
	/// cleared first and only set from the attribute at the end.
	/// </summary>
	public GamePlayer parseCampaignPlayer(XmlElement node)
	{
		GamePlayer pl = new GamePlayer();
		pl.game = this;
		pl.name = node.GetStringAttribute("name", null);
		pl.avatar = null;
		pl.stealth = node.GetBoolAttribute("stealth", false);
		pl.showMissions = node.GetBoolAttribute("showMissions", false);
		pl.disableMissionWin = node.GetBoolAttribute("disableMissionWin", false);
		pl.altMissionReward = node.GetStringAttribute("altMissionReward", "default");
		pl.authority = node.GetIntAttribute("authority", 50);

		var deck = node.GetChildElement("deck");
		if(deck != null){
			ParseCards(deck.GetElements("card"), pl, pl.deck, CardLoc.Deck);
			if(deck.GetBoolAttribute("shuffle", true)){
				pl.deck.Shuffle(rand);
			}else{
				pl.deck.Reverse();
			}
		}else{
			CreateCards(pl, pl.deck, 8, "Scout", CardLoc.Deck);
			CreateCards(pl, pl.deck, 2, "Viper", CardLoc.Deck); 
			pl.deck.Shuffle(rand);
		}

		var bases = node.GetChildElement("bases");
		if (bases != null)
		{
			ParseCards(bases.GetElements("card"), pl, pl.mPermanents, CardLoc.Base);
			foreach(var gc in pl.mPermanents.Where(gc=>gc.def.onTableOverride).ToList()){
				ActionTaker.ChangeCardOnTable(gc, false, false);
			}
		}

		var missions = node.GetChildElement("missions");
		if (missions != null)
		{
			usingMissions = true;
			ParseCards(missions.GetElements("card"), pl, pl.mMissions, CardLoc.Missions);
			foreach(var m in pl.mMissions){
				m.Abilities[0].luaTriggerInit(this, m.Abilities[0]);
			}
		}

		var discard = node.GetChildElement("discard");
		if(discard != null){
			ParseCards(discard.GetElements("card"), pl, pl.discard, CardLoc.Discard);
		}

		if(node.Attributes["ai"] != null){
			pl.aiType = node.Attributes["ai"].Value;
		}

		pl.avatar = GetXmlAttr(node, "avatar", null);

		return pl;
	}

	/// <summary>
	/// Looks only at direct children of the document root; returns None when the element is absent,
	/// otherwise its text.
	/// </summary>
	public static Option<string> GetElementText(XmlDocument doc, string elementName)
	{
		var el = doc.DocumentElement.GetChildElement(elementName);
		if (el == null)
		{
			return Option<string>.None;
		}

		return Option.Some(el.InnerText);
	}

	/// <summary>
	/// Deals two gambits to each player only when at least one gambit expansion is selected. The
	/// pool is shuffled once, and for each card the expansion alternates by index: with both
	/// expansions used, a player gets one gambit from each; with one, both come from it. First
	/// throws if no definition of the needed expansion remains.
	/// </summary>
	public void StartGambits(SelectedExpansions exp){
		var gambitExpansions = new List<StarRealmsExpansion>
		{
			StarRealmsExpansion.GambitCardsOnly,
			StarRealmsExpansion.CosmicGambitsOnly,
		};

		var gambitExpansionsUsed = gambitExpansions.Where(e=>exp.HasExpansion(e)).ToList();
		if(gambitExpansionsUsed.Count == 0){
			return;
		}

		var g = new List<GameCardDef>();

		foreach(var expansion in gambitExpansionsUsed){
			g.AddRange(CardDefs.Instance.cardDefs.Values.Where(d=>d.expansion == expansion && !d.excludeWhileDealing));
		}

		g.Shuffle(rand);
		mLogger.Log("Dealing " + g.Count + " gambits");
		for (int i = 0; i < players.Count(); ++i)
		{
			var cardsToPlay = new List<GameCardDef>();
			for(int j = 0; j < GambitsDealtToEachPlayer; ++j){
				var def = g.Where(d=>d.expansion == gambitExpansionsUsed[j % gambitExpansionsUsed.Count]).First();
				g.Remove(def);
				cardsToPlay.Add(def);

			}
			// Gambits are created as permanents in the Base location, not in hand.
			DealGambitsToPlayer(cardsToPlay, players[i], GambitsDealtToEachPlayer);
		}
	}

	private void DealGambitsToPlayer(List<GameCardDef> g, GamePlayer pl, int qty)
	{
		for (int i = 0; i < qty; ++i)
		{
			var def = g[0];
			CreateCards(pl, pl.mPermanents, 1, def.name, CardLoc.Base);
			g.RemoveAt(0);
		}
	}

	/// <summary>
	/// Mission cards are dealt if a mission expansion is selected or a parsed player already
	/// switched usingMissions on. Players already holding MissionsDealtToEachPlayer missions get
	/// none. Every mission in play then has its first ability's Lua trigger initialised, including
	/// any parsed earlier.
	/// </summary>
	public void StartMissions(SelectedExpansions exp){
		var missionExpansions = new List<StarRealmsExpansion>
		{
			StarRealmsExpansion.UnitedMissions,
		};

		var missionExpansionsUsed = missionExpansions.Where(e=>exp.HasExpansion(e)).ToList();
		// The or-assignment keeps a true value set by XML parsing even when no mission expansion
		// is selected.
		usingMissions |= missionExpansionsUsed.Count > 0;

		if(!usingMissions){
			return;
		}

		var m = new List<GameCardDef>();
		foreach(var expansion in missionExpansionsUsed){
			m.AddRange(CardDefs.Instance.cardDefs.Values.Where(d=>d.expansion == expansion && !d.excludeWhileDealing));
		}

		m.Shuffle(rand);
		mLogger.Log("Dealing " + m.Count + " missions");
		for (int i = 0; i < players.Count(); ++i)
		{
			var missionsToDeal = new List<GameCardDef>();
			for(int j = 0; j < MissionsDealtToEachPlayer; ++j){
				if(players[i].mMissions.Count == MissionsDealtToEachPlayer){
					break;
				}
				// Expansions alternate by card index as in StartGambits, and First throws when the
				// needed expansion's pool is empty.
				var def = m.Where(d=>d.expansion == missionExpansionsUsed[j % missionExpansionsUsed.Count]).First();
				m.Remove(def);
				missionsToDeal.Add(def);
			}
			DealMissionsToPlayer(missionsToDeal,players[i],missionsToDeal.Count);
		}

		foreach(var pl in players){
			foreach(var gc in pl.mMissions){
				gc.Abilities[0].luaTriggerInit(this, gc.Abilities[0]);
			}
		}
	}

	private void DealMissionsToPlayer(List<GameCardDef> m, GamePlayer pl, int qty)
	{
		for (int i = 0; i < qty; ++i)
		{
			var def = m[0];
			CreateCards(pl, pl.mMissions, 1, def.name, CardLoc.Missions);
			m.RemoveAt(0);
		}
	}

	/// <summary>
	/// Opening sequence: events sitting in the center row are resolved first, then the campaign's
	/// game-start and turn-start hooks run, followed by the per-card start hook for each of the
	/// first player's permanents. Materials are refreshed before the first ProcessAfterAction so
	/// the view shows foil effects from the start.
	/// </summary>
	public void StartGameEvents()
	{
		ReplaceCrisisEventCards();
		mCampaignSetting.StartGameAction(this);
		mCampaignSetting.StartTurnAction(this);
		foreach(var c in currentPlayer.mPermanents){
			mCampaignSetting.StartTurnCardAction(c);
		}
		UpdateCardMaterials();
		ProcessAfterAction(true);
	}

	public void UpdateCardMaterials(){
		foreach(var pl in players){
			pl.ProcessFoilEffects();
			ActionTaker.SetCardMaterials(pl.TotalDeck,false, pl);
		}
	}

	public void UpdateOnTableOverrides()
	{
		foreach (var pl in players)
		{
			foreach(var gc in pl.TotalDeck.Where(c=>c.def.onTableOverride).ToList()){
				ActionTaker.ChangeCardOnTable(gc, false, false);
			}
		}
	}
	/// <summary>
	/// Repeats full passes over the center row until one finds no event card. Handling an event
	/// refills the row, which can draw another event, so a single pass is not enough.
	/// </summary>
	public void ReplaceCrisisEventCards()
	{
		while (true)
		{
			bool found = false;
			for (int i = 0; i < centerRow.Length; ++i)
			{
				var gc = centerRow[i];
				if (gc == null)
				{
					continue;
				}

				if (gc.def.cardType == CardType.SrEvent)
				{
					HandleCrisisEvent(gc);
					FillCenterRow();
					found = true;
				}
			}
			if (!found)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Scraps the card in slot 0, shifts the others one slot left, and refills one empty slot from
	/// the trade deck. The shifted cards are reported with the rotate reason. If the new card is an
	/// event, it is handled and the row is filled again. Returns the card drawn, or null if the
	/// deck was empty.
	/// </summary>
	public GameCard RotateCenterRow(GamePlayer drawPlayer = null)
	{
		var destroyed = new List<GameCard>();
		if (centerRow[0] != null)
		{
			MoveCard(centerRow[0], CardLoc.Null, CardMovedReason.Scrap);
		}
		for (int i = 1; i < centerRow.Length; ++i)
		{
			if (centerRow[i] != null)
			{
				destroyed.Add(centerRow[i]);
			}
			centerRow[i - 1] = centerRow[i];
		}
		centerRow[centerRow.Length - 1] = null;
		ActionTaker.CardsMoved(destroyed, CardMovedReason.RotateCenterRow);
		var gc = RefillCenterRow();
		if (gc != null)
		{
			NotifyCardMoved(gc, CardMovedReason.FillCenterRow, CardLoc.MainDeck, -1, null);
			if (gc.def.cardType == CardType.SrEvent)
			{
				HandleCrisisEvent(gc);
				FillCenterRow();
			}
		}
		return gc;

	}

	/// <summary>
	/// Appends the card to the owner's list matching its current location; Null is accepted and
	/// adds nothing. Mission cards are not added twice. Any other location, such as the center row,
	/// throws. Needs gc.owner for every location except Null.
	/// </summary>
	private void addCardToListInternal(GameCard gc)
	{
		switch (gc.loc)
		{
			case CardLoc.Discard:
				gc.owner.discard.Add(gc); break;
			case CardLoc.Base:
				gc.owner.mPermanents.Add(gc); break;
			case CardLoc.Deck:
				gc.owner.deck.Add(gc); break;
			case CardLoc.Hand:
				gc.owner.hand.Add(gc); break;
			case CardLoc.Played:
				gc.owner.played.Add(gc); break;
			case CardLoc.Missions:
				if(!gc.owner.mMissions.Contains(gc))
				gc.owner.mMissions.Add(gc); break;
			case CardLoc.Null:
				break;
			default:
				throw new InvalidOperationException("Invalid loc " + gc.loc);
		}
	}

	/// <summary>
	/// Moves a batch and reports it to the view as one notification instead of one per card.
	/// </summary>
	private void MoveCards(IEnumerable<GameCard> cards, CardLoc newLoc, CardMovedReason reason, bool resetCard = false)
	{
		foreach (var gc in cards)
		{
			gc.NullLoc();
			gc.loc = newLoc;
			addCardToListInternal(gc);
			if (resetCard)
			{
				gc.ResetForPlay();
			}
		}
		ActionTaker.CardsMoved(cards, reason);
	}

	/// <summary>
	/// A new owner is assigned before the card is added to a list, so the card lands in the new
	/// owner's list. Resetting happens before the list insert.
	/// </summary>
	public void MoveCard(GameCard gc, CardLoc newLoc, CardMovedReason reason, GamePlayer newOwner = null, bool resetCard = false)
	{
		gc.NullLoc();
		gc.loc = newLoc;
		if (newOwner != null)
		{
			gc.owner = newOwner;
		}

		if (resetCard)
		{
			gc.ResetForPlay();
		}
		addCardToListInternal(gc);
		NotifyCardMoved(gc, reason);
	}

	/// <summary>
	/// The card is reset as it moves, and the campaign is told where it came from so
	/// location-specific rules can react.
	/// </summary>
	public void DiscardCard(GameCard gc, CardMovedReason reason = CardMovedReason.Discard)
	{
		CardLoc prevloc = gc.loc;
		MoveCard(gc, CardLoc.Discard, reason, null, true);
		Campaign.OnCardDiscarded(this, gc, prevloc);
	}

	/// <summary>
	/// Hand cards are discarded only when the campaign allows it; played cards always are. Cards
	/// flagged to scrap on discard are scrapped inside the filter and left out of the move. Then
	/// redraw cards are drawn one at a time, each reshuffling the discard if the deck is empty.
	/// </summary>
	public void DiscardPlayerCards(GamePlayer player, int redraw, CardMovedReason reason)
	{
		var pl = this.players[player.PlayerId];
		var cards = new List<GameCard>();
		if (Campaign.DiscardAtEndOfTurn(this))
		{
			cards.AddRange(pl.hand);
		}

		cards.AddRange(pl.played);
		cards = cards.Where(gc =>
			{
				if (gc.scrapOnDiscard)
				{
					ScrapCard(gc);
					return false;
				}
				return true;
			}
		).ToList();

		MoveCards(cards, CardLoc.Discard, reason, true);


		for (int i = 0; i < redraw; ++i)
		{
			DrawCard(pl);
		}
	}
	/// <summary>
	/// Moves the whole discard pile into the deck and shuffles it; an empty discard does nothing
	/// and sends no notification.
	/// </summary>
	public void ShuffleDiscard(GamePlayer pl)
	{
		if (pl.discard.Count == 0)
		{
			return;
		}
		var cards = new List<GameCard>(pl.discard);
		foreach (var gc in pl.discard)
		{
			pl.deck.Add(gc);
			gc.loc = CardLoc.Deck;
		}
		pl.discard.Clear();
		pl.deck.Shuffle(rand);
		
		ActionTaker.CardsMoved(cards, CardMovedReason.Shuffle);

	}

	/// <summary>
	/// Draws from the end of the deck list, so the last element is the top card; stops early when
	/// the deck empties and reports every drawn card in one notification.
	/// </summary>
	private void DrawCardsInternal(GamePlayer pl, int count)
	{
		var cards = new List<GameCard>();
		for(int i = 0; i < count; ++i){
			if(pl.deck.Count == 0)
			{
				break;
			}
			var gc = pl.deck[pl.deck.Count - 1];
			pl.deck.RemoveAt(pl.deck.Count - 1);
			gc.loc = CardLoc.Hand;
			pl.hand.Add(gc);
			cards.Add(gc);
		}
		ActionTaker.CardsMoved(cards, CardMovedReason.Draw);
	}

	/// <summary>
	/// If the deck is too short, it draws what it can, reshuffles the discard, then draws the rest.
	/// With 2 cards in deck and 3 in discard, asking for 5 draws 2, shuffles, then draws 3; with
	/// only 1 card in discard it ends with 3 cards drawn.
	/// </summary>
	public void DrawCards(GamePlayer pl, int count){
		if(count <= 0){
			return;
		}
		if(pl.deck.Count >= count){
			DrawCardsInternal(pl,count);
		}else{
			var v = pl.deck.Count;
			DrawCardsInternal(pl,v);
			ShuffleDiscard(pl);
			if(pl.deck.Count > 0){
				DrawCardsInternal(pl,count - v);
			}
		}
	}
	/// <summary>
	/// Reshuffles only when the deck is empty; if the discard is empty too, nothing is drawn.
	/// </summary>
	public void DrawCard(GamePlayer pl)
	{
		if (pl.deck.Count <= 0)
		{
			ShuffleDiscard(pl);
		}
		if (pl.deck.Count <= 0)
		{
			return;
		}

		var gc = pl.deck[pl.deck.Count - 1];
		pl.deck.RemoveAt(pl.deck.Count - 1);
		gc.loc = CardLoc.Hand;
		pl.hand.Add(gc);
		NotifyCardMoved(gc, CardMovedReason.Draw, CardLoc.Deck, 0, null);
	}

	/// <summary>
	/// Pending effects are auto-resolved first so no effect carries over. Per-turn tracker values
	/// are then folded into their maxima and reset. If the campaign's end-of-turn logic ends the
	/// game, the method stops before the turn passes. Otherwise cards finish the turn, per-turn
	/// state and resources are cleared, Lua end-turn hooks run, and play passes to the other
	/// player.
	/// </summary>
	public void EndTurn()
	{
		AutoResolveEffects();

		mCampaignSetting.EndTurnAction(this);

		// Maxima are updated before the per-turn counters below are reset; swapping these steps
		// would lose this turn's values.
		if (Tracker.AddDrawnCardsThisTurn > Tracker.AdditionalDrawnCards)
		{
			Tracker.AdditionalDrawnCards = Tracker.AddDrawnCardsThisTurn;
		}
		if (Tracker.BasesDestroyedInThisTurn > Tracker.MaxBasesDestroyedInOneTurn)
		{
			Tracker.MaxBasesDestroyedInOneTurn = Tracker.BasesDestroyedInThisTurn;
		}
		if (Tracker.BaseFactionsPlayedThisTurn.Count > Tracker.MaxBaseFactionsPlayedInOneTurn)
		{
			Tracker.MaxBaseFactionsPlayedInOneTurn = Tracker.BaseFactionsPlayedThisTurn.Count;
		}
		if (Tracker.BaseFactionsInPlayThisTurn.Count > Tracker.MaxBaseFactionsInPlayInOneTurn)
		{
			Tracker.MaxBaseFactionsInPlayInOneTurn = Tracker.BaseFactionsInPlayThisTurn.Count;
		}
		if (Tracker.OppDiscardsInThisTurn > Tracker.MaxOppDiscardsInOneTurn)
		{
			Tracker.MaxOppDiscardsInOneTurn = Tracker.OppDiscardsInThisTurn;
		}
		if(Tracker.AllyAbilitiesInThisTurn > Tracker.MaxAllyAbilitiesInOneTurn){
			Tracker.MaxAllyAbilitiesInOneTurn = Tracker.AllyAbilitiesInThisTurn;
		}
		if(Tracker.AuthorityGainedInThisTurn > Tracker.MaxAuthorityGainedInOneTurn){
			Tracker.MaxAuthorityGainedInOneTurn = Tracker.AuthorityGainedInThisTurn;
		}

		Tracker.AddDrawnCardsThisTurn = 0;
		Tracker.CombatDealtInThisTurn = 0;
		Tracker.CombatGainedInThisTurn = 0;
		Tracker.TradeGainedInThisTurn = 0;
		Tracker.AuthorityGainedInThisTurn = 0;
		Tracker.BasesPlayedInThisTurn = 0;
		Tracker.ShipsPlayedInThisTurn = 0;
		Tracker.BasesDestroyedInThisTurn = 0;
		Tracker.CardsAcquiredInThisTurn = new Dictionary<GameTracker.CardTypeFaction, int>();
		Tracker.FactionsAcquiredThisTurn = new HashSet<StarRealmsFaction>();
		Tracker.BaseFactionsPlayedThisTurn.Clear();
		Tracker.BaseFactionsInPlayThisTurn.Clear();
		Tracker.ShipFactionsPlayedThisTurn.Clear();
		Tracker.OppDiscardsInThisTurn = 0;
		Tracker.AllyAbilitiesInThisTurn = 0;
		PendingScrapHandDiscard = 0;

		Tracker.TypeAndFactionPlayedInThisTurn = new Dictionary<GameTracker.CardTypeFaction, int>();

		mCampaignSetting.EndTurn(this);
		if(IsEnded){
			return;
		}

		// Only the outgoing player's played cards and permanents finish the turn, while every
		// player's missions do.
		foreach (var c in currentPlayer.played)
		{
			c.EndTurn();
		}
		foreach (var c in currentPlayer.Permanents)
		{
			c.EndTurn();
		}

		factionsPlayedThisTurnCount.Clear();
		acquireEffects.Clear();
		acquireCostEffects.Clear();
		GlobalAlly.Clear();
		Tracker.Turn++;
		currentPlayer.trade = 0;
		currentPlayer.combat = 0;
		missionActivatedThisTurn = false;
		foreach(var a in EndTurnActions){a();}
		foreach(var pl in players){
			foreach(var missionCard in pl.mMissions){
				missionCard.EndTurn();
			}
		}

		// The switch happens after all clean-up, so every hook above still sees the outgoing
		// player as current.
		currentPlayer = NextPlayer;

		ActionTaker.PlayerTurnChanged(currentPlayer);

		Campaign.StartTurn(this);
		// The new player's bases start the turn counted as bases in play, matching the tracker
		// updates done in ProcessPlayCard, which only run in these modes.
		if(IsSinglePlayerHuman || IsScenario){
			foreach(var bc in currentPlayer.Permanents.Where(c=>c.def.IsBase)){
				foreach(var f in bc.def.factions){
					Tracker.BaseFactionsInPlayThisTurn.Add(f);
				}
			}
		}
		ProcessAfterAction(true);
	}

	/// <summary>
	/// Conceding sets authority to 0 through the normal path, which ends the game in the opponent's
	/// favour unless the campaign vetoes the change.
	/// </summary>
	public void Concede(GamePlayer pl)
	{
		ActionTaker.ShowMessage(pl.name + " concedes!", null, GameMessageType.Normal);
		SetPlayerVar(pl, PlayerVar.Authority, 0, null);
	}

	public void AddGlobalAlly(StarRealmsFaction fact)
	{
		ActionTaker.ShowMessage("All " + fact + " ally triggers", new GameContext(this), GameMessageType.Normal);
		GlobalAlly.Add(fact);
	}



	/// <summary>
	/// Asks the attack logic about the next player with the current player's combat and reports
	/// whether that player can be targeted directly.
	/// </summary>
	public bool IsPlayerAttackable(GamePlayer pl)
	{
		bool targetPlayer;
		var atts = AttackCardLogic.GetAttackables(this, NextPlayer, currentPlayer.combat, out targetPlayer);
		return targetPlayer;
	}

	public List<GameCard> GetAttackableCards(GamePlayer pl, int combat){
		bool targetPlayer;
		var atts = AttackCardLogic.GetAttackables(this, pl, combat, out targetPlayer);
		return atts.ToList();
	}

	/// <summary>
	/// A null target means attacking the opponent's authority. The target is first checked against
	/// the legal targets. For a player attack, the opponent's pre-attack abilities fire, then
	/// combat (never below zero) is spent and, if the campaign allows it, subtracted from
	/// authority. For a card, its health is subtracted from combat and the card is destroyed.
	/// </summary>
	public void AttackCard(GameCard gc)
	{
		bool targetPlayer;
		var atts = AttackCardLogic.GetAttackables(this, NextPlayer, currentPlayer.combat, out targetPlayer);
		if ((gc == null && !targetPlayer) || (gc != null && !atts.Contains(gc)))
		{
			throw new InvalidOperationException("Invalid attack target");
		}

		if (gc == null)
		{
			foreach (var pc in NextPlayer.Permanents)
			{
				ProcessAutoAbilities(pc, pc.Abilities.Where(h=>h.trigger == CardAbilityTrigger.PreOpponentAttack));
			}
			var dmg = currentPlayer.combat;
			dmg = Math.Max(dmg, 0);
			// Combat is zeroed even when the campaign blocks the damage, so the points are spent
			// either way.
			SetCombat(currentPlayer, 0, null);
			if(mCampaignSetting.IsCombatApplicable(this,dmg))
			{
				Tracker.CombatDealtInThisTurn += dmg;
				if (Tracker.CombatDealtInThisTurn > Tracker.MaxCombatDealtInOneTurn)
				{
					Tracker.MaxCombatDealtInOneTurn = Tracker.CombatDealtInThisTurn;
				}
				SetAuthority(NextPlayer, NextPlayer.authority - dmg, null);
			}
		}
		else
		{
			SetCombat(currentPlayer, currentPlayer.combat - gc.CardHealth(this), null);
			DiscardCard(gc, CardMovedReason.Destroy);
			if (gc.def.IsBase){
				if(IsSinglePlayerHuman){
					Tracker.BasesDestroyedInThisTurn++;
				}
				mCampaignSetting.PostDestroyBaseAction(gc);
			}
			// Checked after the card has already moved to discard, so a card that should not stay
			// there is then scrapped.
			if(gc.def.scrapOnDestroy || gc.scrapOnDiscard){
				ScrapCard(gc);
			}
		}
	}

	public void AddAcquireEffect(AcquireEffect effect)
	{
		acquireEffects.Add(effect);
	}
	public void AddAcquireCostEffect(Func<GameCard,int,int> effect)
	{
		acquireCostEffects.Add(effect);
	}

	/// <summary>
	/// Fills only the first empty slot, taking the last card of mainDeck as the top card. Returns
	/// that card, or null when the row is full or the deck is empty; callers loop to fill more
	/// slots.
	/// </summary>
	private GameCard RefillCenterRow()
	{
		for (int i = 0; i < centerRow.Length; ++i)
		{
			if (centerRow[i] == null)
			{
				if (mainDeck.Count == 0)
				{

					centerRow[i] = null;
					return null;
				}
				centerRow[i] = mainDeck[mainDeck.Count - 1];
				mainDeck.RemoveAt(mainDeck.Count - 1);
				centerRow[i].loc = CardLoc.CenterRow;
				return centerRow[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Owned cards only, because addCardToListInternal puts the card into its owner's deck list.
	/// </summary>
	public void ToTopDeck(GameCard gc)
	{

		if (gc.owner == null)
		{
			throw new InvalidOperationException();
		}

		MoveCard(gc, CardLoc.Deck, CardMovedReason.ReturnToTopDeck);
	}

	/// <summary>
	/// Returns 0 for a faction not played this turn.
	/// </summary>
	public int GetPlayedFactionCountThisTurn(StarRealmsFaction f)
	{
		int v = 0;
		var cnt = factionsPlayedThisTurnCount.TryGetValue(f, out v) ? v : 0;
		mLogger.Log("GetPlayedFactionCountThisTurn() {0}={1}", f, cnt);
		return cnt;
	}
	/// <summary>
	/// First play of a faction this turn stores 1; each later one adds 1.
	/// </summary>
	public void IncrementPlayedFactionCountThisTurn(StarRealmsFaction f)
	{
		int v = 0;
		if (factionsPlayedThisTurnCount.TryGetValue(f, out v))
		{
			factionsPlayedThisTurnCount[f] = v + 1;
			mLogger.Log("PlayedCount {0} = {1}", f, v + 1);
		}
		else
		{
			factionsPlayedThisTurnCount.Add(f, 1);
			mLogger.Log("PlayedCount {0} = {1}", f, 1);
		}
	}

	/// <summary>
	/// Only the first faction listed for the card counts: the card goes to hand if that faction has
	/// been played at least once this turn.
	/// </summary>
	public bool IsAcquireToHandAlly(GameCard gc)
	{
		if (gc.def.acquireToHandAlly.Length == 0)
		{
			return false;
		}
		var fact = gc.def.acquireToHandAlly.First();
		mLogger.Log("IsAcquireToHandAlly faction={0}", fact.ToString());
		return GetPlayedFactionCountThisTurn(fact) > 0;
	}

	/// <summary>
	/// Tries to pick an acquire effect without asking the player. No applicable effect returns
	/// false with a null list, and dest is unchanged. One effect, or several that are all equal, is
	/// consumed and sets dest. Otherwise it returns false with the applicable list so the caller
	/// can offer a choice.
	/// </summary>
	bool AutoResolveAcquireEffect(GameCard gc, ref CardLoc dest, out List<AcquireEffect> outApplicables)
	{
		outApplicables = null;
		var applicables = acquireEffects.Where(ae => AcquireEffectLogic.IsApplicable(ae.Filter, gc)).ToList();
		if (applicables.Count == 0)
		{
			return false;
		}
		if (applicables.Count == 1)
		{
			mLogger.Log("only one applicable");
			var e = applicables.First();
			acquireEffects.Remove(e);
			dest = e.Destination;
			return true;
		}
		if (applicables.Count > 1 && applicables.All(a => a.Equals(applicables.First())))
		{
			mLogger.Log("all applicables are the same");
			var e = applicables.First();
			acquireEffects.Remove(e);
			dest = e.Destination;
			return true;
		}
		mLogger.Log("Unable to auto resolve applicables");
		outApplicables = applicables;
		return false;
	}

	public void AcquireCard(GameCard gc)
	{
		AcquireCard(gc, null, null, false);
	}

	/// <summary>
	/// Checks that trade covers the cost and, unless bypassed, that the card sits in the center or
	/// explorer row, and that it has no owner. It pays the cost, picks a destination, runs tracking
	/// and hero handling, refills the center row and ends with ProcessAfterAction. A Hero goes to
	/// Base and is played at once.
	/// </summary>
	public void AcquireCard(GameCard gc, int? tradeCost = null, CardLoc? forceDestination = null, bool bypassChecks = false)
	{

		mLogger.Log("Acquiring " + gc.def.name + "(" + gc.CardId + ")");
		int acquirecost = tradeCost ?? GetAcquireCost(gc);
		if (acquirecost > currentPlayer.trade)
		{
			throw new InvalidOperationException("Insufficient trade");
		}
		if (!bypassChecks && gc.loc != CardLoc.CenterRow && gc.loc != CardLoc.ExplorerRow)
		{
			throw new InvalidOperationException();
		}
		if (gc.owner != null)
		{
			throw new InvalidOperationException();
		}
		if (acquirecost > 0)
		{
			SetTrade(currentPlayer, currentPlayer.trade - acquirecost, null);
		}

		// Destination precedence: campaign acquire-to-hand, then campaign top-deck (unless a hand
		// effect applies), then Hero, then a forced destination, then the ally rule, and last the
		// queued acquire effects. Discard is the default.
		CardLoc dest = CardLoc.Discard;
		if (mCampaignSetting.AcquireToHand(this, gc) || mCampaignSetting.IsAcquireToHand(gc))
		{
			dest = CardLoc.Hand;
		}
		else if (mCampaignSetting.IsAcquireToTopDeck(gc) &&
			acquireEffects.Where(ae => ae.Destination == CardLoc.Hand && AcquireEffectLogic.IsApplicable(ae.Filter, gc)).Count() == 0)
		{
			dest = (IsAcquireToHandAlly(gc) || (forceDestination.HasValue && forceDestination.Value == CardLoc.Hand)) ? CardLoc.Hand : CardLoc.Deck;
		}
		else if (gc.def.cardType == CardType.Hero)
		{
			dest = CardLoc.Base;
		}
		else if (forceDestination.HasValue)
		{
			dest = forceDestination.Value;
		}
		else if (IsAcquireToHandAlly(gc))
		{
			dest = CardLoc.Hand;
		}
		else
		{
			List<AcquireEffect> applicables;
			// When several different effects apply, the card still goes to discard now, and a
			// choice is queued at the front of the effect list. Each option runs a move to that
			// effect's destination.
			if (!AutoResolveAcquireEffect(gc, ref dest, out applicables) && applicables != null)
			{
				var choiceDesc = applicables.Select(a => new ChoiceItem(AcquireEffectLogic.GetDescription(a), new MoveCardAbility(gc, a.Destination, a)));
				var choice = new ChoiceAbility(choiceDesc.ToArray());
				choice.AbilityInstanceId = NextAbilityInstanceId();
				PushEffect(currentPlayer, new AbilityEffect(choice, null), true);
			}
		}

		CardMovedReason reason = GameStateLogic.GetAcquireReasonFromDest(dest);
		mLogger.Log("AcquireCard() dest=" + dest + " reason=" + reason);
		Campaign.AcquireOverrideAction(this, gc, dest, reason);
		Tracker.TrackAcquireCard(gc);

		foreach (var f in gc.def.factions)
		{
			Tracker.FactionsAcquiredThisTurn.Add(f);
		}

		if (gc.def.cardType == CardType.Hero)
		{
			HandleHeroPurchased(gc);
		}

		if (dest == CardLoc.Base)
		{
			ProcessPlayCard(gc, CardAbilityInputMap.Empty, true);
		}

		FillCenterRow();
		Tracker.TrackPurchasedCard(gc);
		mCampaignSetting.OnPostCardAcquired(this, gc);
		ProcessAfterAction(true);
	}

	/// <summary>
	/// Starts from the campaign's cost and passes it through each cost effect in turn: a base of 5
	/// followed by an effect that subtracts 2 gives 3.
	/// </summary>
	public int GetAcquireCost(GameCard gc){
		int acquirecost = mCampaignSetting.GetAcquireCost(gc);
		foreach(var e in acquireCostEffects){
			acquirecost = e(gc, acquirecost);
		}
		return acquirecost;
	}

	/// <summary>
	/// Shared static arrays returned to every caller, so callers must not modify them.
	/// </summary>
	private static GameCardAction[] EMPTY_ACTION = new GameCardAction[0];
	private static GameCardAction[] ACQUIRE_ACTION = new GameCardAction[]
	{
		new GameCardAction{ actionType = GameCardActionType.Acquire, Description="Acquire"}
	};

	/// <summary>
	/// Actions are chosen by where the card is: market cards offer Acquire only when affordable;
	/// opponent cards offer Attack only when a legal target; hand cards offer Play; cards in play
	/// or missions offer their usable abilities. Anything else gets none.
	/// </summary>
	public GameCardAction[] GetCardActions(GameCard gc)
	{
		if (gc.loc == CardLoc.CenterRow || gc.loc == CardLoc.ExplorerRow)
		{
			return GetAcquireCost(gc) > currentPlayer.trade ? EMPTY_ACTION : ACQUIRE_ACTION;
		}
		else if (gc.owner != null && gc.owner != currentPlayer)
		{
			if (GetAttackableCards(gc.owner, currentPlayer.combat).Contains(gc))
			{
				return new GameCardAction[] { new GameCardAction { actionType = GameCardActionType.Attack, Description = "Attack" } };
			}
			return EMPTY_ACTION;
		}
		else if (gc.loc == CardLoc.Hand)
		{
			return new GameCardAction[] { new GameCardAction {actionType = GameCardActionType.Play, Description="Play", AbilityHolder=gc.PlayAbilityHolder} };
		}
		else if (gc.loc == CardLoc.Played || gc.loc == CardLoc.Base || gc.loc == CardLoc.Missions)
		{
			return CardAbilityLogic.GetAbilityActions(this, gc).Select(h=>new GameCardAction{actionType=GameCardActionType.Ability,Description=h.effect.GetDescription(),AbilityHolder=h}).ToArray();
		}
		return EMPTY_ACTION;
	}

	/// <summary>
	/// The event leaves the game, its play ability runs at once with an empty input map, and action
	/// time is extended.
	/// </summary>
	private void HandleCrisisEvent(GameCard gc)
	{
		mLogger.Log("Handling crisis event {0}", gc.def.name);
		MoveCard(gc, CardLoc.Null, CardMovedReason.CrisisEvent);
		var ctx = new GameContext(this, gc);
		ProcessAbility(ctx, gc.PlayAbilityHolder.effect, new CardAbilityInputMap());
		extraBonusTime += baseActionTime;
	}

	/// <summary>
	/// Runs the hero's play ability once, marking it used first, and updates its table display if
	/// its definition asks for it.
	/// </summary>
	private void HandleHeroPurchased(GameCard gc){
		mLogger.Log("Handling hero {0}", gc.def.name);
		var ctx = new GameContext(this, gc);
		if(gc.PlayAbilityHolder != null){
			gc.PlayAbilityHolder.Use();
			ProcessAbility(ctx, gc.PlayAbilityHolder.effect, new CardAbilityInputMap());
		}
		if(gc.def.onTableOverride){
			ActionTaker.ChangeCardOnTable(gc, true, true);
		}
	}

	/// <summary>
	/// Keeps two Explorers available, fills every empty center-row slot, then handles any event
	/// drawn. Crisis handling calls back here, so the loop ends only when the row is full or the
	/// deck is empty and no events remain.
	/// </summary>
	public void FillCenterRow()
	{
		while (explorerRow.Count < 2)
		{
			CreateCardIntoGame("Explorer", null, explorerRow, CardLoc.ExplorerRow);
		}

		while (true)
		{
			var gc = RefillCenterRow();
			if (gc != null)
			{
				NotifyCardMoved(gc, CardMovedReason.FillCenterRow, CardLoc.MainDeck, -1, null);
			}
			else
			{
				break;
			}
		}
		ReplaceCrisisEventCards();
	}

	public GameCard FindCard(int cardid)
	{
		if (mCardMap.ContainsKey(cardid))
		{
			return mCardMap[cardid];
		}
		return null;
	}

	/// <summary>
	/// Search order: replaced cards, the current player's cards in play, the opponent's cards in
	/// play, then every card in the game. The first match by name wins, and null means no match.
	/// </summary>
	public GameCard FindNamedCard(string cardName){

		return ReplacedCards.Where(c=>c.def.name == cardName).FirstOrDefault()
			?? currentPlayer.AllCardsInPlay.Where(c=>c.def.name == cardName).FirstOrDefault()
			?? OppPlayer(currentPlayer).AllCardsInPlay.Where(c=>c.def.name == cardName).FirstOrDefault()
			?? AllCards.Where(c=>c.def.name == cardName).FirstOrDefault()
			;
	}


	public void NotifyCardMoved(GameCard c, CardMovedReason reason)
	{
		ActionTaker.CardsMoved(new List<GameCard>() { c }, reason);
	}

	/// <summary>
	/// The previous location, index and context are accepted but not forwarded.
	/// </summary>
	private void NotifyCardMoved(GameCard c, CardMovedReason reason, CardLoc prevloc, int previdx, GameContext ctx)
	{
		ActionTaker.CardsMoved(new List<GameCard>() { c }, reason);
	}

	/// <summary>
	/// Skips the ability when its condition fails. Sequences run their parts in order with the same
	/// inputs. A choice reads the selected index from the first input recorded for it and runs only
	/// that option. Other abilities receive their inputs, or an empty array when the map is null.
	/// </summary>
	private void ProcessAbility(GameContext ctx, CardAbility ab, CardAbilityInputMap inputs)
	{
		if (!ab.condition.IsMet(ctx.game))
		{
			return;
		}

		if (ab is SeqAbility)
		{
			var v = ab as SeqAbility;

			foreach (var ab2 in v.Abilities)
			{
				ProcessAbility(ctx, ab2, inputs);
			}
		}
		else if (ab is ChoiceAbility)
		{
			var v = ab as ChoiceAbility;
			var idx = inputs.GetInput(ab, ctx.game)[0].SelectedIndex;
			mLogger.Log("Handling Choice {0} sel={1}", ab.GetDescription(), idx.ToString());
			ProcessAbility(ctx, v.Choices[idx].Ability, inputs);
		}
		else
		{
			ab.Process(ctx, inputs == null ? new CardAbilityInput[0] : inputs.GetInput(ab, ctx.game));
		}
	}

	/// <summary>
	/// Does nothing when the holder is not usable. A scrap ability with no replacement scraps the
	/// card before its effect runs. One with a replacement swaps the card only after the effect has
	/// run, so the effect still sees the original card. Mission Lua checks run afterwards.
	/// </summary>
	private void ProcessAbilityHolder(GameCard c, CardAbilityHolder h, CardAbilityInputMap inputs)
	{
		if (!h.IsUsable(this))
		{
			return;
		}

		GameContext ctx = new GameContext(c);
		h.Use();
		if (h.trigger == CardAbilityTrigger.Scrap && h.replace == null)
		{
			ScrapCard(c);
			mCampaignSetting.PostSelfScrapCardAction(c);
		}
		ProcessAbility(ctx, h.effect, inputs);
		if (h.trigger == CardAbilityTrigger.Scrap && h.replace != null)
		{
			ReplaceCard(c, CardDefs.Instance.GetDef(h.replace));
		}

		for (int j = 0; j < CurrentPlayer.mMissions.Count; ++j)
		{
			var mc = CurrentPlayer.mMissions[j];
			foreach (var ah2 in mc.Abilities)
			{
				ah2.CheckLuaUseAbility(this, h);
			}
		}
	}

	/// <summary>
	/// Runs only holders whose effect needs no input and which are still usable, each with an empty
	/// input map.
	/// </summary>
	private void ProcessAutoAbilities(GameCard c, IEnumerable<CardAbilityHolder> holders)
	{
		foreach (var h in holders.Where(h => CardAbilityLogic.IsAuto(h.effect) && h.IsUsable(this)))
		{
			GameContext ctx = new GameContext(c);
			h.Use();
			ProcessAbility(ctx, h.effect, CardAbilityInputMap.Empty);
		}
	}

	private void ProcessAutoAbilities(IEnumerable<GameCard> cards, Func<CardAbilityHolder, bool> filter)
	{
		foreach (var c in cards)
		{
			ProcessAutoAbilities(c, c.Abilities.Where(filter));
		}
	}
	private void TriggerSimpleActions()
	{
		ProcessAutoAbilities(currentPlayer.mPermanents, (h => h.trigger == CardAbilityTrigger.Action));
	}

	static bool IsAllied(GameCard c, CardAbilityHolder ah)
	{
		return c.AllAllyFactions.Any(f => ah.allies.Contains(f));
	}
	/// <summary>
	/// Each ally trigger found is fired, counted, and reported to every Lua ally hook once per
	/// faction it lists, then checked against the current player's missions. After that, usable
	/// ally-triggered abilities on played cards and permanents run automatically.
	/// </summary>
	private void TriggerAlly()
	{
		var cards = currentPlayer.played.Concat(currentPlayer.mPermanents).ToList();
		var allyTriggers = AllyLogic.FindAllyTriggers(cards, GlobalAlly, this).ToList();
		foreach (var ah in allyTriggers.SelectMany(g => g))
		{
			ah.TriggerAlly();
			Tracker.AllyAbilitiesInThisTurn ++;
			foreach(var a in AllyActions){
				for(int i = 0; i < ah.allies.Length; ++i){
					a(ah.allies[i]);
				}
				
			}


			for (int j = 0; j < CurrentPlayer.mMissions.Count; ++j)
			{
				var mc = CurrentPlayer.mMissions[j];
				foreach (var ah2 in mc.Abilities)
				{
					ah2.CheckLuaUseAbility(this, ah);
				}

			}
		}
		ProcessAutoAbilities(cards, h => h.IsAllyTriggered);
	}

	/// <summary>
	/// Records statistics for a card that has already been moved into play, then runs its play
	/// ability, its automatic action abilities and the permanents' ship-played triggers. Campaign
	/// and mission checks run last, followed by ProcessAfterAction. Tracker statistics that feed
	/// campaign goals are kept only for a human in single-player or in a scenario.
	/// </summary>
	public void ProcessPlayCard(GameCard c, CardAbilityInputMap inputs, bool checkMissions = true )
	{
		Tracker.BasesPlayedInThisTurn += c.def.IsBase ? 1 : 0;
		Tracker.ShipsPlayedInThisTurn += c.def.IsShip ? 1 : 0;
		if(IsSinglePlayerHuman || IsScenario){
			Tracker.TrackPlayedCard(c);
		}

		var factionsToCount = StarRealmsFaction.MAIN_FACTIONS.Where(f=>c.def.IsFaction(f)).ToList();


		foreach (var f in factionsToCount)
		{
			IncrementPlayedFactionCountThisTurn(f);
			if (c.def.IsBase)
			{
				if(IsSinglePlayerHuman || IsScenario){
					Tracker.BaseFactionsPlayedThisTurn.Add(f);
					Tracker.BaseFactionsInPlayThisTurn.Add(f);
					Tracker.BaseFactionsPlayed.Add(f);
				}
			}
		}

		if(c.def.IsShip){
			// Base and added factions are merged without duplicates: two factions record their
			// dual-faction name, and a third also records its own faction. For example {A, B, C}
			// records the A/B dual name and then C.
			var factions = c.def.factions.Concat(c.addFactions).Distinct();
			if(factions.Count() > 1){
				Tracker.ShipFactionsPlayedThisTurn.Add(StarRealmsFaction.GetDualFactionName(factions.ElementAt(0), factions.ElementAt(1)));
				if(factions.Count() > 2){
					Tracker.ShipFactionsPlayedThisTurn.Add(factions.Last().mFaction);
				}
			}else{
				Tracker.ShipFactionsPlayedThisTurn.Add(factions.First().mFaction);
			}
		}

		c.PlayAbilityHolderSafe.MatchAction(h =>
		{
			ProcessAbilityHolder(c, h, inputs);
			// A stealth ship's play ability turns it into another card, so the play ability holder
			// is read again and the copied card's play ability is run as well.
			if(h.effect is StealthShipAbility){
				mLogger.Log("Processing StealthShipAbility");
				c.PlayAbilityHolderSafe.MatchAction(h2=>{
					ProcessAbilityHolder(c,h2,inputs);
				});
			}
		});
		ProcessAutoAbilities(c, c.Abilities.Where(h=>h.trigger == CardAbilityTrigger.Action));

		if(c.def.cardType == CardType.Ship){
			ProcessAutoAbilities(c.owner.mPermanents, h=>h.trigger == CardAbilityTrigger.TriggerShipPlayed);
		}

		if(c.def.cardType == CardType.Ship && c.HasFaction(StarRealmsFaction.Star_Empire)){
			ProcessAutoAbilities(c.owner.mPermanents, h=>h.trigger == CardAbilityTrigger.TriggerStarEmpireShipPlayed);
		}

		if(c.def.cardType == CardType.Ship && c.def.name == "Viper"){
			ProcessAutoAbilities(c.owner.mPermanents, h=>h.trigger == CardAbilityTrigger.TriggerViperPlayed);
		}

		mCampaignSetting.PostPlayCardAction(c);

		for (int i = 0; i < CurrentPlayer.mMissions.Count; ++i)
		{
			var mc = CurrentPlayer.mMissions[i];
			foreach (var ah in mc.Abilities)
			{
				ah.CheckLuaPlayCard(c);
			}

		}

		ProcessAfterAction(checkMissions);

	}

	/// <summary>
	/// All cards are moved into play first so each play sees the others already on the table.
	/// Mission auto-completion is held back during the loop and run once at the end.
	/// </summary>
	public void PlayAll2(IEnumerable<GameCard> cards)
	{
		var ships = cards.Where(c => c.def.IsShip).ToList();
		var bases = cards.Where(c => !c.def.IsShip).ToList();

		MoveCards(ships, CardLoc.Played, CardMovedReason.PlayShip, false);
		MoveCards(bases, CardLoc.Base, CardMovedReason.PlayBase, false);

		foreach (var c in cards)
		{
			ProcessPlayCard(c, CardAbilityInputMap.Empty, false);
		}

		AutoCompleteMissions();
	}


	/// <summary>
	/// Asks PlayAllLogic which cards to play and throws with its error message if it reports one.
	/// </summary>
	public void PlayAll()
	{
		var g = PlayAllLogic.GetPlayAllCards(this);
		if (g.error != null)
		{
			throw new InvalidOperationException(g.error);
		}

		PlayAll2(g.cards);
	}

	/// <summary>
	/// Only cards in hand may be played; ships go to Played, everything else to Base.
	/// </summary>
	public void PlayCard2(GameCard gc, CardAbilityInputMap input)
	{
		if (gc.loc != CardLoc.Hand)
		{
			throw new InvalidOperationException(string.Format("PlayCard2() {0} is in {1}", gc.def.name, gc.loc));
		}
		if (gc.def.IsShip)
		{
			MoveCard(gc, CardLoc.Played, CardMovedReason.PlayShip);
		}
		else
		{
			MoveCard(gc, CardLoc.Base, CardMovedReason.PlayBase);
		}

		ProcessPlayCard(gc, input);
	}

	
	public void UseAbilityHolder(GameCard gc, CardAbilityHolder holder, CardAbilityInputMap input){
		ProcessAbilityHolder(gc, holder, input);
		ProcessAfterAction();
	}

	/// <summary>
	/// Loops until the queue is empty: simple effects are resolved, then the front effect gets
	/// automatic input. Any front effect that is neither targeted nor a choice throws.
	/// </summary>
	public void AutoResolveEffects()
	{
		while (currentPlayer.abilityEffects.Count > 0)
		{
			ResolveSimpleEffects();
			AutoResolveTargetedEffect();
		}
	}

	/// <summary>
	/// A targeted effect gets the lowest-id valid targets, as many as its minimum needs, or every
	/// valid target if fewer exist: 4 valid targets with a minimum of 2 gives the two with the
	/// smallest CardId. A choice always takes option 0.
	/// </summary>
	public void AutoResolveTargetedEffect()
	{
		TopEffectSafe.MatchAction(eff =>
		{
			if (eff.Effect is TargetedCardAbility)
			{
				var tc = eff.Effect as TargetedCardAbility;
				var selection = tc.GetSelection(new GameContext(this, eff.Source));
				var minCount = Math.Min(selection.ValidTargets.Count, selection.MinCount);
				var inputs = selection.ValidTargets.OrderBy(t => t.CardId).Take(minCount).Select(c => new CardAbilityInput(c));
				var inputMap = CardAbilityInputMap.Empty.AddInput(tc, inputs.ToArray());
				ResolveEffect(inputMap);
			}
			else if (eff.Effect is ChoiceAbility)
			{
				var inputs = CardAbilityInputMap.Empty.AddInput(eff.Effect, new CardAbilityInput[] { new CardAbilityInput(0) });
				ResolveEffect(inputs);
			}
			else
			{
				throw new InvalidOperationException("Unexpected complex effect");
			}
		});
	}

	/// <summary>
	/// The front of the current player's effect queue is the next one to resolve; None when the
	/// queue is empty.
	/// </summary>
	public Option<AbilityEffect> TopEffectSafe
	{
		get
		{
			return currentPlayer.abilityEffects.Count == 0 ? Option<AbilityEffect>.None : Option.Some(currentPlayer.abilityEffects[0]);
		}
	}

	/// <summary>
	/// Removes the front effect before processing it, so anything it pushes is not lost. It then
	/// runs the after-action pass.
	/// </summary>
	public void ResolveEffect(CardAbilityInputMap input)
	{
		TopEffectSafe.MatchAction(eff =>
		{
			currentPlayer.abilityEffects.RemoveAt(0);
			var ctx = new GameContext(this, eff.Source);
			ProcessAbility(ctx, eff.Effect, input);
			ProcessAfterAction();
		});
	}

	/// <summary>
	/// Resolves front effects one after another while each needs no input, and stops at the first
	/// effect that does.
	/// </summary>
	private void ResolveSimpleEffects()
	{
		TopEffectSafe.MatchAction(eff =>
		{
			var ctx = new GameContext(this, eff.Source);
			if (!eff.Effect.RequiresInput(ctx))
			{
				currentPlayer.abilityEffects.RemoveAt(0);
				eff.Effect.Process(ctx, new CardAbilityInput[0]);
				ResolveSimpleEffects();
			}
		});
	}

	/// <summary>
	/// A pending start-of-turn discard takes priority: a discard effect is put at the front, the
	/// count is cleared, and the pass ends there. Otherwise simple effects are resolved, and only
	/// once the queue is empty do action triggers, ally triggers, discard clean-up and mission
	/// checks run.
	/// </summary>
	public void ProcessAfterAction(bool checkMissions = true)
	{
		if(currentPlayer.discardAtStart > 0){
			if(IsSinglePlayerGame && currentPlayer != HumanPlayer){
				Tracker.OppDiscardsInThisTurn = currentPlayer.discardAtStart;
			}
			PushEffect(currentPlayer,new AbilityEffect(new SelfDiscardAbility(currentPlayer.discardAtStart, -1), null),true);
			currentPlayer.discardAtStart=0;
			return;
		}
		ResolveSimpleEffects();
		if(currentPlayer.abilityEffects.Count > 0){
			return;
		}
		TriggerSimpleActions();
		TriggerAlly();
		CleanDiscard();
		if (checkMissions)
		{
			AutoCompleteMissions();
		}
	}

	/// <summary>
	/// Runs only with missions in play and no pending effects. A single usable mission is completed
	/// through an effect appended to the queue. Several usable missions produce a selection effect
	/// at the front of the queue. Both then re-run the after-action pass.
	/// </summary>
	public void AutoCompleteMissions()
	{
		if (!usingMissions || currentPlayer.abilityEffects.Any() || TopEffectSafe.IsSome)
		{
			return;
		}
		var usableMissions = currentPlayer.mMissions.Where(m => m.Abilities[0].IsUsable(this)).ToList();
		
		if(usableMissions.Any() && usableMissions.Count() == 1){
			var c = usableMissions.First();
			PushEffect(currentPlayer, new AbilityEffect(new CompleteMissionAbility(c, true), null), false);
			ProcessAfterAction();
		}else if(usableMissions.Any()){
			var chooseMission = new SelectMissionAbility(usableMissions.Select(m=>m.def.name).ToArray());
			chooseMission.AbilityInstanceId = NextAbilityInstanceId();
			PushEffect(currentPlayer, new AbilityEffect(chooseMission, usableMissions.First()), true);
			ProcessAfterAction();
		}
	}

	/// <summary>
	/// Cards that must be scrapped when destroyed are removed from the current player's discard.
	/// </summary>
	public void CleanDiscard()
	{
		if(currentPlayer.discard.Any(c=>c.def.scrapOnDestroy)){
			ScrapCards(currentPlayer.discard.Where(c=>c.def.scrapOnDestroy).ToList());
		}
	}

	/// <summary>
	/// Priority: a finished game first, then an AI turn, then pending effects to resolve, otherwise
	/// free input for the human.
	/// </summary>
	public GameInputState OnInput()
	{
		if (IsEnded)
		{
			return GameInputState.GameEnded;
		}

		if (currentPlayer.IsAi)
		{
			return GameInputState.AiInput;
		}
		if (currentPlayer.abilityEffects.Count > 0)
		{
			return GameInputState.PlayerResolveEffect;
		}

		return GameInputState.PlayerInput;
	}

	/// <summary>
	/// Every scrap from hand or discard counts towards PendingScrapHandDiscard. The detailed
	/// statistics are only kept for a human in single-player or in a scenario: counts per card
	/// name, an "any" total, counts per previous location, the first turn a gambit was scrapped,
	/// and bases scrapped from play.
	/// </summary>
	private void TrackScrappedCard(GameCard gc, CardLoc prevloc)
	{
		if (prevloc == CardLoc.Hand || prevloc == CardLoc.Discard)
		{
			PendingScrapHandDiscard++;
		}

		if (IsSinglePlayerHuman || IsScenario)
		{
			if (prevloc == CardLoc.Hand || prevloc == CardLoc.Discard)
			{
				Tracker.TotalScrapHandDiscard++;
			}
			Tracker.ScrappedCards.Add(gc);
			if (Tracker.CardsScrappedInThisTurn.ContainsKey(gc.def.name))
			{
				Tracker.CardsScrappedInThisTurn[gc.def.name]++;
			}
			else
			{
				Tracker.CardsScrappedInThisTurn.Add(gc.def.name, 1);
			}

			if (Tracker.CardsScrappedInThisTurn.ContainsKey("any"))
			{
				Tracker.CardsScrappedInThisTurn["any"]++;
			}
			else
			{
				Tracker.CardsScrappedInThisTurn.Add("any", 1);
			}

			if (Tracker.CardLocScrappedInThisTurn.ContainsKey(prevloc))
			{
				Tracker.CardLocScrappedInThisTurn[prevloc]++;
			}
			else
			{
				Tracker.CardLocScrappedInThisTurn.Add(prevloc, 1);
			}
			if (gc.def.IsGambit && Tracker.TurnThatPlayedGambit == -1)
			{
				Tracker.TurnThatPlayedGambit = Tracker.Turn;
			}

			if (gc.def.cardType == CardType.Base && prevloc == CardLoc.Base)
			{
				Tracker.BasesScrappedInPlay++;
			}
		}
	}

	/// <summary>
	/// The campaign may take over the scrap or replace the card through the ref argument. If the
	/// card changed owner, a hand or discard origin is recorded as the other player's. Scrapping
	/// from the center or explorer row refills the market once, after the whole batch.
	/// </summary>
	public void ScrapCards(IEnumerable<GameCard> cards)
	{
		bool fill = false;
		foreach (var c in cards)
		{
			var gc = c;
			var prevloc = gc.loc;
			var prevowner = gc.owner;

			var handled = mCampaignSetting.ScrapCard(this, ref gc);
			
			if (!handled){
				mCampaignSetting.ScrapCardOverrideAction(this, gc);
			}
			if(gc.owner != prevowner){
				if(prevloc == CardLoc.Hand){
					prevloc = CardLoc.OtherPlayerHand;
				}else if(prevloc == CardLoc.Discard){
					prevloc = CardLoc.OtherPlayerDiscard;
				}
			}

			if(prevloc == CardLoc.CenterRow || prevloc == CardLoc.ExplorerRow){
				fill = true;
			}
			if(prevloc == CardLoc.Played || prevloc == CardLoc.Base){
				mCampaignSetting.PostScrapFromPlayAction(gc);
			}
			mCampaignSetting.PostScrapCardAction(gc);


			TrackScrappedCard(gc, prevloc);

		}

		if(fill){
			FillCenterRow();
		}
	}

	public void ScrapCard(GameCard gc)
	{
		ScrapCards(new GameCard[]{gc});
		
	}

	/// <summary>
	/// Created on first access, so callers always get a list and never null.
	/// </summary>
	public List<GameCard> ReplacedCards
	{
		get
		{
			if (mReplacedCards == null)
			{
				mReplacedCards = new List<GameCard>();
			}
			return mReplacedCards;
		}
		private set
		{
			mReplacedCards = value;
		}
	}
	List<GameCard> mReplacedCards;

	/// <summary>
	/// With animate set, the mission card is moved again within Missions so the view shows the
	/// reveal. The flag is set and the win check follows in every case.
	/// </summary>
	public void SetMissionActivated(GameCard card, bool animate = true)
	{
		if(animate){
			MoveCard(card, CardLoc.Missions, CardMovedReason.RevealMission);
		}
		missionActivatedThisTurn = true;
		CheckForMissionWin();
	}

	/// <summary>
	/// Using all three missions wins unless the player has mission wins disabled. Using exactly two
	/// gives the first remaining unused mission its final reward.
	/// </summary>
	public void CheckForMissionWin()
	{
		if (AllMissionsUsed(CurrentPlayer) && !CurrentPlayer.disableMissionWin)
		{
			missionWinner = CurrentPlayer;
			EndGame(CurrentPlayer, EndGameReason.MissionsCompleted);
		}else if(MissionsUsed(CurrentPlayer) == 2){
			CurrentPlayer.mMissions.First(x=>!x.Abilities[0].IsUsed).SetFinalMissionReward();
		}
	}
	/// <summary>
	/// Counts the current player's missions whose first ability is marked used.
	/// </summary>
	public int MissionsUsed(GamePlayer pl)
	{
		return CurrentPlayer.mMissions.Where(x=>x.Abilities[0].IsUsed).Count();
	}
	public bool AllMissionsUsed(GamePlayer pl)
	{
		return MissionsUsed(pl) == MissionsDealtToEachPlayer;
	}

	/// <summary>
	/// Wraps a Lua closure so it is called with the amount gained.
	/// </summary>
	public void AddTradeGainedHook(Closure f)
	{
		TradeGainedActions.Add(t=>f.Call(t));
	}
	public void AddCombatGainedHook(Closure f)
	{
		CombatGainedActions.Add(c=>f.Call(c));
	}
	public void AddAuthGainedHook(Closure f){
		AuthGainedActions.Add(a=>f.Call(a));
	}

	public void AddEndTurnHook(Closure f)
	{
		EndTurnActions.Add(()=>f.Call());
	}
	/// <summary>
	/// Passes the faction's mFaction value to the Lua closure rather than the faction object.
	/// </summary>
	public void AddAllyAbilityHook(Closure f){
		AllyActions.Add(s=>f.Call(s.mFaction));
	}
}
