/*
 * Runs a two-player game on one device and keeps it resumable through a save file. The file's
 * first line holds the start record and each later line holds one move, every line passed through
 * the encrypter. A new game empties the file and writes the record, while a loaded game is rebuilt
 * from the record's seed and then its moves are replayed. Between turns the outgoing hand is
 * hidden and the local and remote players swap, so one screen serves both players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// First line of the save file; the same players, expansions and seed, followed by the saved moves
/// replayed in order, rebuild the game.
/// </summary>
public class PassPlayStartRec
{
    public InitGamePlayerInfo[] start;
    public SelectedExpansions exp;
    public int seed;
}

public class BattleboardPassAndPlayHandler : BattleBoardEventHandler
{
    readonly static byte[] encbytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    GameState mGame;
    /// <summary>
    /// These closures do nothing until a constructor sets them.
    /// </summary>
    Action<string> mSaveMoveFunc = s => { };
    Action<AppUi> mStartGameFunc = ui => { };
    Action mEndGameFunc = () => { };

    public BattleboardPassAndPlayHandler(string p1, string p2, SelectedExpansions exp, SaveGameManagerFile file)
    {
        GameLogScript.Clear();
        mGame = new GameState();
        var seed = QualeniaRandom.GenerateRandomSeed();
        // Both players get the current account's cosmetics and fixed avatars.
        var info1 = new InitGamePlayerInfo(p1, "Trade Wheel", OnlineInfoManager.Instance.GetCosmetics());
        var info2 = new InitGamePlayerInfo(p2, "Brain World", OnlineInfoManager.Instance.GetCosmetics());

        var players = new[] { info1, info2 };
        GameStateInitializer.StartGame(mGame, GameMode.PassAndPlay, players, exp, seed);

        var tags = new Dictionary<string, string> { { "aiexpansions", exp.ToString() } };
        var metrics = new Dictionary<string, double> { { "started", 1 } };
        SrTelemetry.Instance.SaveEventOnServer("passandplay", tags, metrics);

        var rec = new PassPlayStartRec { start = players, exp = exp, seed = seed };
        var filename = file.Filename;
        // The file is emptied before the record is saved, so any older game in it is discarded;
        // the record passes through mSaveMoveFunc and is encrypted like a move line.
        setupFuncs(filename, CreateEncrypter());
        System.IO.File.WriteAllText(filename, string.Empty);
        mSaveMoveFunc(JsonConvert.SerializeObject(rec));
        // startEvents is true: a new game's events start only once the UI exists.
        mStartGameFunc = ui => StartGame(ui, mGame, rec.seed, mSaveMoveFunc, true, null);
    }

    /// <summary>
    /// Loads a saved game. With replay the moves are animated in StartGame; otherwise they are
    /// applied now with no UI.
    /// </summary>
    public BattleboardPassAndPlayHandler(SaveGameManagerFile file, bool replay = false)
    {
        if (Application.isEditor)
            QualeniaLogger.Log("Loading passplay from " + file.Filename);

        GameLogScript.Clear();
        var encrypter = CreateEncrypter();
        setupFuncs(file.Filename, encrypter);
        var lines = System.IO.File.ReadAllLines(file.Filename);
        // An empty file makes lines[0] throw.
        var rec = JsonConvert.DeserializeObject<PassPlayStartRec>(encrypter.Decrypt(lines[0]));

        var game = new GameState();
        GameStateInitializer.StartGame(game, GameMode.PassAndPlay, rec.start, rec.exp, rec.seed);
        // Events start here, so StartGame is later called with startEvents false.
        game.StartGameEvents();

        var serializer = new GameMoveJsonSerializer();
        // Deferred query: blank lines are skipped, and each line is decrypted and deserialized
        // only when ReplayMoves enumerates the moves.
        var moves = lines.Skip(1).Where(l => !string.IsNullOrEmpty(l)).Select(l => serializer.Deserialize(encrypter.Decrypt(l)));

        mStartGameFunc = ui => StartGame(ui, game, rec.seed, mSaveMoveFunc, false, replay ? moves : null);

        if (!replay)
            ReplayMoves(moves, game, null);
    }

    /// <summary>
    /// Dev builds use QualeniaNullEncrypter; other builds use QualeniaAesEncrypter.
    /// </summary>
    static QualeniaEncrypter CreateEncrypter()
    {
        return PlatformSpecificObject.IsDevBuild
            ? new QualeniaNullEncrypter()
            : new QualeniaAesEncrypter(encbytes, "PASSWORD_PLACEHOLDER", 1000);
    }

    public override void StartGame(AppUi ui)
    {
        base.StartGame(ui);
        mStartGameFunc(ui);
    }

    static void ReplayMoves(IEnumerable<GameMove> moves, GameState game, AppUi ui)
    {
        var ser = new GameMoveJsonSerializer();
        foreach (var move in moves)
        {
            GameLogScript.LogMove(move, game);
            move.Execute(game);
            var views = game.RetrieveViewActions();
            foreach (var act in views)
            {
                GameLogScript.LogViewAction(act);
                if (ui != null)
                    act.TakeAction(ui);
            }
        }
    }

    /// <summary>
    /// Nothing is done here; the controller is given SaveMoveFunc, which appends each move line to
    /// the file.
    /// </summary>
    public override void SaveGame(AppUi ui)
    {
    }

    /// <summary>
    /// The save file is deleted before the base ending runs, and the ended flag drops any save
    /// requested afterwards.
    /// </summary>
    public override void EndGame(AppUi ui, GamePlayer winner, EndGameReason reason)
    {
        mEndGameFunc();
        base.EndGame(ui, winner, reason);
    }

    /// <summary>
    /// Hides every card of the outgoing player so the next player does not see them.
    /// </summary>
    public override void PreEndTurn(AppUi ui)
    {
        var game = ui.game;
        foreach (var card in ui.LocalPlayer.AllCards)
            CardScript.Get(card).SetHidden();
    }

    public override void PostEndTurn(AppUi ui)
    {
        // Queued on the animation controller so the swap waits behind pending animations. It flips
        // the local and remote players, redraws the UI, fires the controller's PostEndTurnEvents
        // and applies any view actions then pending.
        ui.animController.Add(() =>
            {
                var oldLocalPlayer = ui.LocalPlayer;
                ui.LocalPlayer = ui.RemotePlayer;
                ui.RemotePlayer = oldLocalPlayer;
                ui.SetMissionStars();
                ui.ResetUi(true);

                var pp = ui.GetComponent<PassAndPlayGameController>();
                pp.PostEndTurnEvents.Invoke();
                ui.game.UpdateCardMaterials();

                var viewActions = ui.game.RetrieveViewActions();
                foreach (var act in viewActions)
                {
                    if (ui != null)
                        act.TakeAction(ui);
                }
            }
        );
    }

    static void StartGame(AppUi ui, GameState game, int seed, Action<string> saveFunc, bool startEvents, IEnumerable<GameMove> replayMoves)
    {
        // Whichever player's turn it is becomes the local player at start.
        ui.SetupGame(game, game.currentPlayer, seed);
        var controller = ui.GetComponent<PassAndPlayGameController>();
        controller.SaveMoveFunc = s => saveFunc(s);
        controller.Setup(game, ui);
        ui.gameController = controller;
        ui.ResetUi(true);
        if (startEvents)
            game.StartGameEvents();

        if (replayMoves != null)
        {
            ReplayMoves(replayMoves, game, ui);
        }
        ui.gameController.StartGame();
    }

    /// <summary>
    /// Builds the save and end closures around one shared ended flag. Each saved line is encrypted
    /// and appended with a newline, and saves are ignored once the file has been deleted.
    /// </summary>
    void setupFuncs(string filename, QualeniaEncrypter encrypter)
    {
        bool ended = false;

        mSaveMoveFunc = s =>
        {
            if (!ended)
            {
                System.IO.File.AppendAllText(filename, encrypter.Encrypt(s) +"\n");
            }
        };

        mEndGameFunc = () =>
        {
            ended = true;
            System.IO.File.Delete(filename);
        };
    }
}
