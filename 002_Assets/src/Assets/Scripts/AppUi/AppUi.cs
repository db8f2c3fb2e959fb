/*
 * The static Start and Load methods store a BattleBoardEventHandler before the board scene loads,
 * and Start hands this board to it. Most IAppUi callbacks do not change the view at once. Instead
 * they queue steps on animController, so labels, card faces and moves appear in the order the game
 * reported them, after whatever was queued earlier. ResetUi, in contrast, places the cards
 * immediately. A card's object is made the first time it is needed and linked to its GameCard both
 * ways.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The battleboard. A menu keeps the game's handler here before it loads the board; when the board
// starts, the handler deals the game onto it. The game's view actions move the cards' objects between
// the scrollers of their places and set the players' labels.
public class AppUi : MonoBehaviour, IAppUi
{
    /// <summary>
    /// Static, so it survives the scene load. Start reads it but never clears it, so a reloaded
    /// board starts again with the same handler.
    /// </summary>
    static BattleBoardEventHandler sStartup;

    /// <summary>
    /// Set in Awake, so the board that woke most recently is the one returned.
    /// </summary>
    public static AppUi Instance { get; private set; }

    public QualeniaCardSystem cardSystem;
    public QualeniaAnimController animController;
    /// <summary>
    /// Each entry maps a card location and a side to a scroller. ScrollerInfo takes the first entry
    /// that matches, and an Any entry matches either side.
    /// </summary>
    public SrScrollerInfo[] scrollerInfos;
    /// <summary>
    /// Optional animations, chosen by move reason and side, that play for each moved card.
    /// </summary>
    public AppUiCardAnimation[] cardAnimations;
    public GameObject cardPrefab;
    public StandardInputMode standardInputMode;
    public NullInputMode nullInputMode;
    public MessageBoxInputMode messageBoxInputMode;

    public GameObject wonScreen;
    public GameObject lostScreen;
    public GameObject achievementButton;
    public GameObject localMissions;
    public GameObject remoteMissions;

    public Text localName;
    public Text localAuthority;
    public Text localTrade;
    public Text localCombat;
    public Text remoteName;
    public Text remoteAuthority;
    public Text remoteTrade;
    public Text remoteCombat;
    public Text missionStars;
    public Text turnLabel;
    public Text messageLabel;
    public Text localLoyalty;
    public Text remoteLoyalty;

    public BattleBoardEventHandler mEventHandler;
    public BaseGameController gameController;
    /// <summary>
    /// Null until SetupGame runs. IsOnline checks for that, but ResetUi, StandardInput and the
    /// other members need SetupGame to have run first.
    /// </summary>
    public GameState game;
    public GamePlayer LocalPlayer { get; set; }
    public GamePlayer RemotePlayer { get; set; }

    public static void SetStartup(BattleBoardEventHandler handler)
    {
        sStartup = handler;
    }

    /// <summary>
    /// Each Start and Load method only stores a handler; the game begins when this board's Start
    /// runs.
    /// </summary>
    public static void StartNewVsAi(InitGamePlayerInfo ai, SelectedExpansions exp)
    {
        SetStartup(new BattleboardVsAiHandler(ai, exp, SaveGameManager.VsAi));
    }

    public static void StartAiVsAi(string aiType, SelectedExpansions exp)
    {
        // The AI players are named from aiType; for example, "Hard" gives "Hard AI 1" and "Hard AI
        // 2".
        SetStartup(new AiVsAiHandler(new InitGamePlayerInfo(aiType + " AI 1", "Viper", aiType), new InitGamePlayerInfo(aiType + " AI 2", "Corvette", aiType), exp));
    }

    public static void LoadVsAi()
    {
        SetStartup(new BattleboardVsAiHandler(SaveGameManager.VsAi));
    }

    public static void LoadPassPlay()
    {
        SetStartup(new BattleboardPassAndPlayHandler(SaveGameManager.PassPlay));
    }

    public static void StartNewSinglePlayerLevel(string level, string chapter)
    {
        SetStartup(new BattleboardCampaignHandler(level, chapter, new SinglePlayerNewGameInfo(), SaveGameManager.Campaign));
    }

    public static void LoadCampaign()
    {
        SetStartup(new BattleboardCampaignHandler(SaveGameManager.Campaign));
    }

    public static void StartTutorial(string tutorial)
    {
        SetStartup(new BattleboardTutorialHandler(tutorial));
    }

    void Awake()
    {
        // Unity runs every Awake in a scene before any Start, so Instance is set before the
        // handler's StartGame receives the board.
        Instance = this;
    }

    void Start()
    {
        mEventHandler = sStartup;
        // With no stored handler, no game starts on this board.
        if (mEventHandler != null)
        {
            mEventHandler.StartGame(this);
        }
    }

    public bool IsOnline
    {
        // False before SetupGame, because game is still null then.
        get { return game != null && game.IsOnlineGame; }
    }

    public GamePlayer GetLocalPlayer()
    {
        return LocalPlayer;
    }

    public void SetupGame(GameState g, GamePlayer local, int seed)
    {
        game = g;
        LocalPlayer = local;
        // The remote player is whoever the game names as the local player's opponent.
        RemotePlayer = g.GetOppPlayer(local);
    }

    // lays every card in the scroller of its place at once, and shows the players as they are
    public void ResetUi(bool resetCards)
    {
        if (resetCards)
        {
            // Every card the game holds, plus the cards of the main deck.
            var cards = game.AllCards.Concat(game.mainDeck).ToList();
            foreach (var gc in cards)
            {
                var go = CardObject(gc);
                var info = ScrollerInfo(gc);
                // The old scroller is found through the object's transform parent, so an object
                // that is not parented under a scroller is only added to the new list.
                var old = go.transform.parent == null ? null : go.transform.parent.GetComponent<QualeniaBaseScroller>();
                if (old != null)
                    old.elements.Remove(go);
                info.Scroller.elements.Add(go);
                SetFace(gc);
            }
            // Sorting and refreshing happen only after every card is listed, so each scroller's
            // order matches the game's order.
            foreach (var info in scrollerInfos)
            {
                // Drops destroyed objects, which Unity's == null treats as null, and then sorts by
                // Order; trade row cards, for example, go by slot 0, 1, 2.
                info.Scroller.elements = info.Scroller.elements.Where(go => go != null).OrderBy(go => Order(go.GetGameCard())).ToList();
                info.Scroller.Refresh();
            }
        }
        foreach (var pl in game.players)
        {
            foreach (PlayerVar pv in new[] { PlayerVar.Authority, PlayerVar.Trade, PlayerVar.Combat })
            {
                // Passes the current value as both the new and the old value to reuse
                // PlayerVarChanged's label choice. These updates are queued, unlike the card
                // placement above.
                PlayerVarChanged(pl, pv, Value(pl, pv), Value(pl, pv), null);
            }
        }
        localName.text = LocalPlayer.name;
        remoteName.text = RemotePlayer.name;
        SetMissionStars();
        // Also sets the trade and combat labels again, then queues the turn label and the time
        // scale.
        PlayerTurnChanged(game.CurrentPlayer);
    }

    // the order a place holds its cards in: the trade row by slot, a pile as the game keeps it
    static int Order(GameCard gc)
    {
        if (gc.loc == CardLoc.CenterRow)
            return gc.LocIdx;
        if (gc.loc == CardLoc.MainDeck)
            return gc.game.mainDeck.IndexOf(gc);
        if (gc.loc == CardLoc.ExplorerRow)
            return gc.game.explorerRow.IndexOf(gc);
        // Any other place goes by the owner's list for that location, and a card without an owner
        // sorts as 0.
        return gc.owner == null ? 0 : gc.owner.GetCards(gc.loc).IndexOf(gc);
    }

    static int Value(GamePlayer pl, PlayerVar pv)
    {
        // Any variable other than Authority or Trade reads combat.
        return pv == PlayerVar.Authority ? pl.authority : pv == PlayerVar.Trade ? pl.trade : pl.combat;
    }

    GameObject CardObject(GameCard gc)
    {
        // The object is made on first use and stored on the card, so later calls return the same
        // object. The prefab must carry a CardScript.
        if (gc.gameObject == null)
        {
            var go = Instantiate(cardPrefab);
            go.name = gc.def.name;
            var cs = go.GetComponent<CardScript>();
            cs.card = gc;
            cs.ui = this;
            gc.gameObject = go;
        }
        return gc.gameObject;
    }

    SrScrollerPlayer PlayerOf(GamePlayer owner)
    {
        // A null owner maps to Any, and any player other than LocalPlayer counts as Remote.
        return owner == null ? SrScrollerPlayer.Any : owner == LocalPlayer ? SrScrollerPlayer.Local : SrScrollerPlayer.Remote;
    }

    SrScrollerInfo ScrollerInfo(CardLoc loc, SrScrollerPlayer player)
    {
        // Returns null when no entry fits. Because the first match wins, an entry for one side
        // only takes effect when it comes before an Any entry for the same location.
        return scrollerInfos.FirstOrDefault(i => i.Loc == loc && (i.Player == player || i.Player == SrScrollerPlayer.Any));
    }

    SrScrollerInfo ScrollerInfo(GameCard gc)
    {
        return ScrollerInfo(gc.loc, PlayerOf(gc.owner));
    }

    // the faces the players may see: no hidden hand, deck or trade deck
    void SetFace(GameCard gc)
    {
        var cs = CardScript.Get(gc);
        // Both players' decks and the main deck are hidden. A remote mission stays hidden until
        // its first ability is used or its owner shows missions.
        var hidden = gc.loc == CardLoc.Deck || gc.loc == CardLoc.MainDeck
            || (gc.loc == CardLoc.Hand && gc.owner != LocalPlayer)
            || (gc.loc == CardLoc.Missions && gc.owner != LocalPlayer && !gc.Abilities[0].IsUsed && !gc.owner.showMissions);
        if (hidden)
            cs.SetHidden();
        else
            cs.LoadCardTexture();
    }

    // ---- IAppUi ----

    public bool IsAnimating
    {
        get { return animController.IsAnimating; }
    }

    public void CardsMoved(List<CardMovedRecord> records, CardMovedReason reason)
    {
        // All moves from one call go into this single MoveCardAnim, which is queued last. Each
        // card's face change and reason animation therefore play before the cards move together.
        var move = new MoveCardAnim();
        foreach (var rec in records)
        {
            var gc = rec.Card;
            var go = CardObject(gc);
            // A PlayerIdx below 0 means no side, which only Any entries match.
            var info = ScrollerInfo(rec.DestLoc, rec.PlayerIdx < 0 ? SrScrollerPlayer.Any : PlayerOf(game.players[rec.PlayerIdx]));
            if (info == null)
            {
                // scrapped: no place holds the card any more
                animController.Add(() =>
                {
                    // the discard pile's list holds the pile's cards too: the card leaves every scroller that lists it
                    var old = go.transform.parent == null ? null : go.transform.parent.GetComponent<QualeniaBaseScroller>();
                    // Searches every scroller in the scene, not just the parent.
                    foreach (var scroller in FindObjectsOfType<QualeniaBaseScroller>())
                        scroller.elements.Remove(go);
                    // The parent is refreshed before Destroy runs.
                    if (old != null)
                        old.Refresh();
                    Destroy(go);
                    // The link is cleared only if the card still points at this object.
                    if (gc.gameObject == go)
                        gc.gameObject = null;
                });
                continue;
            }
            animController.Add(() => SetFace(gc));
            // Only a trade row move passes its slot index; every other move passes -1.
            move.AddMove(go, info.Scroller, rec.DestLoc == CardLoc.CenterRow ? rec.DestIdx : -1, cardSystem);
            // Takes the first entry that matches both the reason and the card's side, with Any
            // matching either side.
            var anim = cardAnimations.FirstOrDefault(a => a.reason == reason && (a.player == SrScrollerPlayer.Any || a.player == PlayerOf(gc.owner)));
            if (anim != null && anim.anim != null)
            {
                // CreateAnim reads parameters when it is called, so setting the shared animation's
                // target just before it gives each card's animation its own target.
                anim.anim.SetTargetParameter(go);
                animController.Add(anim.anim.CreateAnim());
            }
        }
        animController.Add(move);
    }

    public void EndGame(GamePlayer winner, EndGameReason reason)
    {
        if (mEventHandler != null)
        {
            mEventHandler.EndGame(this, winner, reason);
        }
    }

    public void PlayerEffectChanged(GamePlayer player)
    {
    }

    public void PlayerTurnChanged(GamePlayer turnPlayer)
    {
        // the turn's end sets trade and combat back to 0 with no var change
        foreach (var player in game.players)
        {
            PlayerVarChanged(player, PlayerVar.Trade, player.trade, player.trade, null);
            PlayerVarChanged(player, PlayerVar.Combat, player.combat, player.combat, null);
        }
        // Queued, so the label changes only after the earlier steps finish.
        animController.Add(() => turnLabel.text = turnPlayer == LocalPlayer ? "Your turn" : turnPlayer.name + "'s turn");
        // the settings' faster animations for the side whose turn it is; unset is the normal speed
        var speed = new PrefFloat(turnPlayer == LocalPlayer ? "appui.fasteranimation.my" : "appui.fasteranimation.opp", false, 0f).Value;
        // The speed is read now but applied when the queue reaches this step. Time.timeScale also
        // scales every time-based animation, and OnDestroy sets it back to 1.
        animController.Add(() => Time.timeScale = speed > 0 ? speed : 1f);
    }

    public void PlayerVarChanged(GamePlayer player, PlayerVar playerVar, int newVal, int old, GameContext ctx)
    {
        var local = player == LocalPlayer;
        Text label;
        switch (playerVar)
        {
            case PlayerVar.Authority:
                label = local ? localAuthority : remoteAuthority;
                break;
            case PlayerVar.Trade:
                label = local ? localTrade : remoteTrade;
                break;
            case PlayerVar.Combat:
                label = local ? localCombat : remoteCombat;
                break;
            default:
                return;
        }
        // A stealthy remote player's authority shows "?"; for example, remote authority 12 shows
        // "?" while local authority 12 shows "12".
        var text = player.stealth && playerVar == PlayerVar.Authority && !local ? "?" : newVal.ToString();
        // The label and text are fixed now; only the assignment waits in the queue.
        animController.Add(() => label.text = text);
    }

    public void ShowMessage(string title, GameContext ctx, GameMessageType msgType)
    {
        animController.Add(() => messageLabel.text = title);
    }

    public void ChangeCardFaction(GameCard card, StarRealmsFaction faction)
    {
        animController.Add(() => SetFace(card));
    }

    public void ChangeCardOnTable(GameCard card, bool showFlip)
    {
        animController.Add(() => SetFace(card));
    }

    public void CopyCardImage(GameCard card, GameCard copy, bool showFlip)
    {
        // The copy's texture is read when the step runs; if FrontTexture is not a Texture2D, the
        // cast throws.
        animController.Add(() => CardScript.Get(card).SetFront((Texture2D)CardScript.Get(copy).FrontTexture));
    }

    public void ReplaceCard(GameCard oldCard, GameCard newCard)
    {
        animController.Add(() =>
        {
            // Hands the old card's object to the new card, so the scene object stays where it is.
            // If the old card had no object yet, CardObject makes one first.
            var go = CardObject(oldCard);
            oldCard.gameObject = null;
            newCard.gameObject = go;
            go.name = newCard.def.name;
            go.GetComponent<CardScript>().card = newCard;
            SetFace(newCard);
        });
    }

    public void AnimateFoilCard(GameCard card)
    {
        SetCardFoilOrDefault(card);
    }

    public void SetCardFoilOrDefault(GameCard card)
    {
        animController.Add(() =>
        {
            string materialName;
            // A card with no owner uses the current player's material map.
            var owner = card.owner ?? game.CurrentPlayer;
            // Loads the mapped material by name from Resources, or the one named "default" when
            // the card has no entry.
            var mat = Resources.Load<Material>(owner.cardIdMaterialMap.TryGetValue(card.CardId, out materialName) ? materialName : "default");
            CardScript.Get(card).SetMat(mat);
        });
    }

    public void RevealMission(GameCard card, bool animate)
    {
        animController.Add(() => CardScript.Get(card).LoadCardTexture());
    }

    public void HideMissions()
    {
        animController.Add(() =>
        {
            localMissions.SetActive(false);
            remoteMissions.SetActive(false);
        });
    }

    public void ShowLocalMissions(bool showBackdrop)
    {
        animController.Add(() => localMissions.SetActive(true));
    }

    public void ShowRemoteMissions(bool showBackdrop)
    {
        animController.Add(() => remoteMissions.SetActive(true));
    }

    public void NullInput()
    {
        cardSystem.ResetInputMode(nullInputMode);
    }

    public void StandardInput()
    {
        // Only the player at this device gets standard input, and only on its own turn; otherwise
        // input is off.
        if (game.CurrentPlayer == LocalPlayer)
            cardSystem.ResetInputMode(standardInputMode);
        else
            NullInput();
    }

    // the player at this device answers the first of its pending effects
    public void ResolveEffects()
    {
        // Needs at least one pending effect for the current player.
        if (game.CurrentPlayer == LocalPlayer)
            AppUiCardActions.Instance.ResolveEffect(game.CurrentPlayer.abilityEffects[0]);
        else
            NullInput();
    }

    // ---- the board's own controls ----

    public void PushNullInput()
    {
        cardSystem.PushInputMode(nullInputMode);
    }

    public void PopInputHandler()
    {
        cardSystem.PopInputMode();
    }

    public void SetInputHandler(QualeniaInputMode mode)
    {
        cardSystem.ResetInputMode(mode);
    }

    public QualeniaInputMode GetInputMode(string modeName)
    {
        // Matches the component's class name exactly, searches inactive children too, and returns
        // null when nothing matches.
        return GetComponentsInChildren<QualeniaInputMode>(true).FirstOrDefault(m => m.GetType().Name == modeName);
    }

    // a question over the board; the answer's handler runs once the question is gone
    public void Prompt(string title, string yes, string no, Action yesHandler)
    {
        // Setup must come before PushInputMode so that the mode shows this question.
        messageBoxInputMode.Setup(title, yes, no, yesHandler);
        messageBoxInputMode.PushInputMode();
    }

    public void Prompt(string title, string yes, string no, Action yesHandler, Action noHandler)
    {
        messageBoxInputMode.Setup(title, yes, no, yesHandler, noHandler);
        messageBoxInputMode.PushInputMode();
    }

    public void ShowMessage(string message)
    {
        // Sets the label at once, not through the queue, unlike the ShowMessage that takes a
        // context.
        messageLabel.text = message;
    }

    public void ShowLocalMissionCards(bool showBackdrop)
    {
        ShowLocalMissions(showBackdrop);
    }

    // the End Turn button
    public void EndTurn()
    {
        // The order is the handler's pre step, then the end-turn move, then its post step. A
        // handler must be set.
        mEventHandler.PreEndTurn(this);
        gameController.ExecuteMove(new EndTurnMove());
        mEventHandler.PostEndTurn(this);
    }

    // the completed missions of each player
    public void SetMissionStars()
    {
        // For example, 2 local and 1 remote missions with their first ability used show "2 / 1".
        missionStars.text = LocalPlayer.mMissions.Count(m => m.Abilities[0].IsUsed) + " / " + RemotePlayer.mMissions.Count(m => m.Abilities[0].IsUsed);
    }

    void OnDestroy()
    {
        // Restores the normal speed that PlayerTurnChanged may have changed, so the next scene
        // runs at 1.
        Time.timeScale = 1f;
    }

    // the faction each player is loyal to, where the level gave them one
    public void SetLoyaltyImages()
    {
        // A null loyalty leaves the label empty.
        localLoyalty.text = LocalPlayer.loyalty == null ? string.Empty : LocalPlayer.loyalty.ToString();
        remoteLoyalty.text = RemotePlayer.loyalty == null ? string.Empty : RemotePlayer.loyalty.ToString();
    }

    public void BackToMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    // a message over the board with one button
    public void Prompt(string title, string button, Action handler)
    {
        messageBoxInputMode.Setup(title, button, handler);
        messageBoxInputMode.PushInputMode();
    }

    // leaves an online game for the lobby, which opens the next game waiting for the player
    public void GoNextGame(int gameId)
    {
        Debug.Log("Leaving game " + gameId + " for the next");
        // The lobby wait runs on OnlineInfoManager rather than on this board, whose coroutines end
        // when LoadScene unloads it.
        OnlineMainScriptUI.InitNextGame();
        OnlineInfoManager.Instance.StartCoroutine(OpenOnlineLobby());
        BackToMainMenu();
    }

    static IEnumerator OpenOnlineLobby()
    {
        UiNavManager navManager = null;
        // Polls once a frame until the main menu's UiNavManager exists, then opens the online
        // lobby screen.
        while (navManager == null)
        {
            yield return null;
            navManager = FindObjectOfType<UiNavManager>();
        }
        navManager.PushScreen("OnlineMainMenuUI");
    }
}
