/*
 * Sets up and drives an online match from a server game record and its list of recorded moves. The
 * constructor rebuilds the game state from the record's players, expansions and seed, then replays
 * older moves with no UI, so only the recent ones are animated once the board exists. Two stored
 * closures carry that prepared state into the UI phase. StartGame wires the network controller,
 * sends each local move to the server, replays the remaining moves with animation and starts
 * networking, while PostEndTurn hands control to the next game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using Newtonsoft.Json;
using UnityEngine;

public class BattleboardOnlineHandler : BattleBoardEventHandler
{
    /// <summary>
    /// Multiplier for a move's BonusTime when the timer is extended, and it is copied into each
    /// game's baseActionTime; a move with BonusTime 2 adds 2 * 3 = 6.
    /// </summary>
    public static int base_action_time = 3;
    static QualeniaLog mLog = QualeniaLogger.GetLog("BattleboardOnlineHandler");

    /// <summary>
    /// Built in PostStartGameInit and run by the StartGame override, so the replay split made in
    /// the constructor reaches the UI phase.
    /// </summary>
    Action<AppUi> mStartGameFunc;
    Action<AppUi> mPostEndTurnFunc;
    GameItem _gameItem;

    public BattleboardOnlineHandler(GameItem gameItem, SrNetworkMoveInfo[] initialMovesToken, bool replayAll = false, GameState startState = null)
    {
        _gameItem = gameItem;

        var ser = new GameMoveJsonSerializer();
        var initialMoves = initialMovesToken.Select(m => m.movedata).ToList();

        // In dev builds the raw move tokens are also written to online.savedat under the
        // persistent data path, one JSON object per line.
        if (PlatformSpecificObject.IsDevBuild)
        {
            var n = Application.persistentDataPath + "/online.savedat";
            mLog.Log("Wrote " + n);
            System.IO.File.WriteAllLines(n, initialMovesToken.Select(JsonConvert.SerializeObject).ToArray());
        }

        var login = OnlineInfoManager.Instance;
        // Caches the cosmetics of whichever side matches the local player name; if neither
        // matches, p2's cosmetics are cached.
        login.CacheCosmetics(gameItem.p1 == login.PlayerName ? gameItem.p1cosmetics : gameItem.p2cosmetics);

        var players = new[]
        {
            new InitGamePlayerInfo(gameItem.p1, gameItem.p1avatar, gameItem.p1cosmetics),
            new InitGamePlayerInfo(gameItem.p2, gameItem.p2avatar, gameItem.p2cosmetics),
        };

        // A given startState is reused rather than replaced, and in either case it is initialised
        // with the record's expansions and seed.
        var game = startState ?? new GameState();
        game.IsRaidGame = gameItem.IsRaidGame;

        GameStateInitializer.StartGame(game, GameMode.MultiHost, players, gameItem.Expansions, gameItem.Seed);

        PostStartGameInit(gameItem, game, initialMoves, replayAll);

    }


    /// <summary>
    /// Splits the recorded moves into a prefix replayed now with no UI and a tail replayed later
    /// with animation, then builds the two closures around that split.
    /// </summary>
    void PostStartGameInit(GameItem gameItem, GameState game, List<GameMove> initialMoves, bool replayAll)
    {
        var replayMoves = initialMoves;
        var startEvents = true;
        if (!replayAll)
        {
            GameLogScript.Clear();

            // Indices of every EndTurnMove in the recorded list.
            var endTurnMoveIdxs = initialMoves
                .Select((m, index) => m is EndTurnMove ? index : -1)
                .Where(idx => idx >= 0).ToList();

            // Picks the split point. With fewer than two end turns nothing is replayed early (-1);
            // for long turn time everything is replayed silently (Count); otherwise the split is
            // at the second-to-last end turn. Example: 12 moves with end turns at 3, 7 and 10 give
            // 7, so moves 0-6 run silently and moves 7-11 are animated.
            var lastEndTurnMove = endTurnMoveIdxs.Count > 1 ? gameItem.TurnTime == OnlineGameTurnTime.Long ? initialMoves.Count : endTurnMoveIdxs[endTurnMoveIdxs.Count - 2] : -1;
            // A finished long game instead splits at the second-to-last end turn, so its ending is
            // animated rather than already applied.
            if (gameItem.TurnTime == OnlineGameTurnTime.Long && gameItem.IsEnded && lastEndTurnMove > -1)
                lastEndTurnMove = endTurnMoveIdxs.Count > 1 ? endTurnMoveIdxs[endTurnMoveIdxs.Count - 2] : -1;

            // A split at 0 or -1 leaves every move for the animated replay.
            if (lastEndTurnMove > 0)
            {
                // Events start here, before the prefix, and startEvents is cleared so StartGame
                // does not start them a second time.
                game.StartGameEvents();
                startEvents = false;
                ReplayMoves(game, initialMoves.GetRange(0, lastEndTurnMove), null);
                // With a split at Count this range is empty, so nothing is animated.
                replayMoves = initialMoves.GetRange(lastEndTurnMove, initialMoves.Count - lastEndTurnMove);
                game.UpdateCardMaterials();
                game.UpdateOnTableOverrides();
            }
        }


        mStartGameFunc = ui => StartGame(ui, gameItem, game, replayAll, startEvents, replayMoves);
        mPostEndTurnFunc = ui =>
        {
            var networkBattleboard = NetworkBattleBoard.Instance;
            // Passes true only in long turn time games when the local player is not the one now to
            // move.
            networkBattleboard.HandleNextGame(gameItem.TurnTime == OnlineGameTurnTime.Long && !(game.CurrentPlayer.PlayerId == ui.LocalPlayer.PlayerId));
        };
    }

    /// <summary>
    /// Drains the view actions the game has queued and logs each one; they are applied to the UI
    /// only when one is given, so with null the state advances with no visuals.
    /// </summary>
    static void ReplayActions(GameState game, IAppUi ui)
    {
        List<ViewAction> viewActions = game.RetrieveViewActions();
        foreach (var act in viewActions)
        {
            GameLogScript.LogViewAction(act);
            if (ui != null)
                act.TakeAction(ui);
        }
    }

    static void ReplayMoves(GameState game, IEnumerable<GameMove> moves, IAppUi ui)
    {
        var ser = new GameMoveJsonSerializer();
        // Flushes actions already queued, such as those from StartGameEvents, before the first
        // move runs.
        ReplayActions(game, ui);

        foreach (var move in moves)
        {
            mLog.Log("Replaying " + ser.Serialize(move));
            GameLogScript.LogMove(move, game);
            move.Execute(game);
            ReplayActions(game, ui);
        }
    }

    static bool IsNewInformationCardsMoved(CardsMovedAction act)
    {
        return act.Reason == CardMovedReason.ReplaceCardsOnTable || act.Reason == CardMovedReason.FillCenterRow;
    }

    /// <summary>
    /// True only for card moves that reveal cards: replacing cards on the table or filling the
    /// center row.
    /// </summary>
    static bool IsNewInformationAction(ViewAction act)
    {
        return act is CardsMovedAction && IsNewInformationCardsMoved(act as CardsMovedAction);
    }

    /// <summary>
    /// Binds the UI and network controller to the prepared game and replays the animated tail
    /// before networking starts. If any replayed move throws, the player sees a version mismatch
    /// message and networking never starts.
    /// </summary>
    static void StartGame(AppUi ui, GameItem gameItem, GameState game, bool replayAll, bool startEvents, IEnumerable<GameMove> replayMoves)
    {
        var networkBattleboard = NetworkBattleBoard.Instance;

        var controller = ui.GetComponent<NetworkGameController>();

        game.baseActionTime = base_action_time;

        // The local player is matched by name against players[0]; any other name falls to
        // players[1].
        var localPlayer = OnlineInfoManager.Instance.PlayerName == game.players[0].name ? game.players[0] : game.players[1];
        ui.SetupGame(game, localPlayer, gameItem.Seed);
        ui.gameController = controller;
        ui.ResetUi(true);

        controller.Setup(game, ui);
        controller.localPlayer = localPlayer;
        controller.OnLocalPlayerMove = move =>
        {
            // The description is taken before Execute, so it reflects the state the move was made
            // from.
            var description = move.GetDescription(game);
            GameLogScript.LogEntry(description);

            move.Execute(game);

            // Time is added only for moves other than EndTurnMove that leave the local player
            // still to move, so the second AddTimer argument is always true here.
            var addTimer = !(move is EndTurnMove) && controller.localPlayer.name == controller.State.CurrentPlayer.name;

            if (addTimer)
                networkBattleboard.AddTimer(move.BonusTime * base_action_time, controller.localPlayer.name == controller.State.CurrentPlayer.name);

            List<ViewAction> viewActions = game.RetrieveViewActions();
            var viewLogs = viewActions.SelectMany(GameLogScript.GetViewActionDescription).ToArray();
            var sendLogData = new SrSendLogData { moveLog = description, viewLog = viewLogs };
            // The move goes to the server with its move log and every view-action description
            // before any of those actions is shown.
            networkBattleboard.SendMove(move, sendLogData);

            foreach (var act in viewActions)
            {
                // For a reveal or the game end, the network manager's WaitForAllSent is queued on
                // the animation controller ahead of applying the action.
                if (IsNewInformationAction(act)  || act.GetType() == typeof(EndGameAction))
                {
                    ui.animController.Add(networkBattleboard.networkManager, networkBattleboard.networkManager.WaitForAllSent());
                }
                GameLogScript.LogViewAction(act);
                act.TakeAction(ui);
            }

            controller.HandleInputMode();
        };

        // Moves arriving from the network are run through the controller's ExecuteMoveLocally.
        networkBattleboard.Setup(gameItem, m => controller.ExecuteMoveLocally(m));


        if(startEvents)
           game.StartGameEvents();

        try
        {
            // For a concede win, an EndGameMove for the winner index is appended so the replay
            // ends the game.
            if (gameItem.WinReason == "concede")
                replayMoves = replayMoves.Append(new EndGameMove(gameItem.WinPlayerIdx));

            ReplayMoves(game, replayMoves, ui);
        }
        catch (Exception)
        {
            var messagebox = ui.GetInputMode("MessageBoxInputMode") as MessageBoxInputMode;
            messagebox.Setup("Incompatible game version", "OK", null, () => BattleboardUIController.Instance.panels.gameMenu.LeaveGame());
            ui.cardSystem.PushInputMode(messagebox);
            return;
        }
        networkBattleboard.StartNetwork();

        ui.gameController.StartGame();
        ui.SetLoyaltyImages();

        // Long turn time games restore both timers from the record; the third argument says
        // whether the local player is to move.
        if (gameItem.TurnTime == OnlineGameTurnTime.Long)
        {
            networkBattleboard.SetTimer(gameItem.PlayerTimerValue, gameItem.OppTimerValue, ui.game.CurrentPlayer.PlayerId == ui.LocalPlayer.PlayerId);
        }

        // The leave button shows for full replays and for long turn time games.
        networkBattleboard.leaveButton.SetActive(replayAll || gameItem.TurnTime == OnlineGameTurnTime.Long);
        networkBattleboard.HandleNextGame(gameItem.TurnTime == OnlineGameTurnTime.Long && !gameItem.IsMyTurn);
    }

    public override void StartGame(AppUi ui)
    {
        base.StartGame(ui);
        mStartGameFunc.Invoke(ui);
    }

    public override void EndGame(AppUi ui, GamePlayer winner, EndGameReason reason)
    {
        base.EndGame(ui, winner, reason);

        var networkBattleboard = NetworkBattleBoard.Instance;
        networkBattleboard.Timer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs the closure from PostStartGameInit and does not call the base PostEndTurn.
    /// </summary>
    public override void PostEndTurn(AppUi ui)
    {
        mPostEndTurnFunc.Invoke(ui);
    }

    /// <summary>
    /// When labelling, challenge wins over arena and ranked; the selexp prefix is the challenge one
    /// only for challenges.
    /// </summary>
    public override BattleInfo GetBattleInfo(AppUi ui)
    {
        var mainLabel = "Objective: Defeat your opponent!";
        if (_gameItem.Source == SrGameSourceEnum.Challenge)
        {
            mainLabel += "\nThis is a challenge.";
        }
        else if (_gameItem.IsRaidGame)
        {
            mainLabel += $"\nThis is an arena game. {ui.game.LevelStr}";
        }
        else if (_gameItem.Source == SrGameSourceEnum.mm)
        {
            mainLabel += "\nThis is a ranked game.";
        }

        return new BattleInfo
        {
            MainLabel = mainLabel,
            TurnLabel = $"TURN {ui.game.Tracker.Turn}",
            Expansions = ui.game.StartExpansions,
            isMission = false,
            selexpPref = _gameItem.Source == SrGameSourceEnum.Challenge ? "selexp.challenge." : "selexp.online."
        };
    }
}
