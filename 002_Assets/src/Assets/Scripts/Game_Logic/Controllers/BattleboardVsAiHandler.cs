/*
 * Runs a game against an AI player and keeps it resumable through a save file. The human sits on a
 * randomly chosen side, and the file holds an encrypted start record on its first line and one
 * encrypted move on each later line. Loading rebuilds the game from the record's seed before
 * replaying those moves. The setupFuncs closures share an ended flag, so ending the game deletes
 * the file and ignores later saves. Each finished game sends a win or loss telemetry event tagged
 * with the AI type and expansions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// First line of the save file; its players, expansions and seed rebuild the game before the saved
/// moves are replayed.
/// </summary>
public class VsAiStartRec
{
    public InitGamePlayerInfo[] start;
    public SelectedExpansions exp;
    public int seed;
}

public class BattleboardVsAiHandler : BattleBoardEventHandler
{
    readonly static byte[] encbytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    Action<string> mSaveMoveFunc = s => { };
    Action<AppUi> mStartGameFunc = ui => { };
    Action mEndGameFunc = () => { };

    public BattleboardVsAiHandler(InitGamePlayerInfo aiInfo, SelectedExpansions exp, SaveGameManagerFile file)
    {
        GameLogScript.Clear();
        var info = new InitGamePlayerInfo("Player", "Fleet HQ", OnlineInfoManager.Instance.GetCosmetics());
        // Range(0, 2) on ints returns 0 or 1, so the human moves first or second with even odds.
        InitGamePlayerInfo[] players = UnityEngine.Random.Range(0, 2) == 0 ? new[] { info, aiInfo } : new[] { aiInfo, info };

        var game = new GameState();
        var seed = QualeniaRandom.GenerateRandomSeed();
        GameStateInitializer.StartGame(game, GameMode.SinglePlayer, players, exp, seed);

        var rec = new VsAiStartRec { start = players, exp = exp, seed = seed };
        var filename = file.Filename;
        // The file is emptied, then the record is written through mSaveMoveFunc, encrypted like a
        // move line.
        setupFuncs(filename, CreateEncrypter());
        System.IO.File.WriteAllText(filename, string.Empty);
        mSaveMoveFunc(JsonConvert.SerializeObject(rec));
        mStartGameFunc = ui => StartGame(ui, game, rec.seed, mSaveMoveFunc, true, null);
    }

    /// <summary>
    /// With replay the saved moves are animated in StartGame; otherwise they are applied now with
    /// no UI.
    /// </summary>
    public BattleboardVsAiHandler(SaveGameManagerFile file, bool replay = false)
    {
        if (Application.isEditor)
            QualeniaLogger.Log("Loading vsai from " + file.Filename);

        GameLogScript.Clear();
        var encrypter = CreateEncrypter();
        setupFuncs(file.Filename, encrypter);
        var lines = System.IO.File.ReadAllLines(file.Filename);
        // lines[0] throws if the file is empty.
        var rec = JsonConvert.DeserializeObject<VsAiStartRec>(encrypter.Decrypt(lines[0]));

        var game = new GameState();
        GameStateInitializer.StartGame(game, GameMode.SinglePlayer, rec.start, rec.exp, rec.seed);
        game.StartGameEvents();

        var serializer = new GameMoveJsonSerializer();
        // Deferred: blank lines are skipped, and each line is decrypted and deserialized only when
        // ReplayMoves enumerates it.
        var moves = lines.Skip(1).Where(l => !string.IsNullOrEmpty(l)).Select(l => serializer.Deserialize(encrypter.Decrypt(l)));

        mStartGameFunc = ui => StartGame(ui, game, rec.seed, mSaveMoveFunc, false, replay ? moves : null);

        if (!replay)
            ReplayMoves(moves, game, null);
    }

    static QualeniaEncrypter CreateEncrypter()
    {
        return PlatformSpecificObject.IsDevBuild
            ? new QualeniaNullEncrypter()
            : new QualeniaAesEncrypter(encbytes, "PASSWORD_PLACEHOLDER", 1000);
    }

    /// <summary>
    /// The shared ended flag turns saves after EndGame into no-ops, so AppendAllText does not
    /// recreate the deleted file.
    /// </summary>
    void setupFuncs(string filename, QualeniaEncrypter encrypter)
    {
        bool ended = false;

        mSaveMoveFunc = s =>
        {
            if (!ended)
            {
                System.IO.File.AppendAllText(filename, encrypter.Encrypt(s) + "\n");
            }
        };

        mEndGameFunc = () =>
        {
            ended = true;
            System.IO.File.Delete(filename);
        };
    }

    /// <summary>
    /// Applies the moves in order, draining and logging the queued view actions after each one and
    /// showing them only when ui is given.
    /// </summary>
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

    static void StartGame(AppUi ui, GameState game, int seed, Action<string> saveFunc, bool startEvents, IEnumerable<GameMove> replayMoves)
    {
        // The human player is always the local one, whichever side they sit on.
        ui.SetupGame(game, game.HumanPlayer, seed);
        var controller = ui.GetComponent<AiGameController>();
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

    public override void StartGame(AppUi ui)
    {
        base.StartGame(ui);
        mStartGameFunc(ui);
    }

    /// <summary>
    /// Deletes the save first, and reads the winner and the game before base.EndGame runs.
    /// </summary>
    public override void EndGame(AppUi ui, GamePlayer winner, EndGameReason reason)
    {
        mEndGameFunc();

        var localPlayerWon = winner == ui.LocalPlayer;
        var g = ui.game;
        base.EndGame(ui, winner, reason);

        // The AI type comes from the remote player; the metrics hold either win 1 or loss 1.
        var tags = new Dictionary<string, string> { { "aidifficulty", ui.RemotePlayer.aiType }, { "aiexpansions", g.StartExpansions.ToString() } };
        var metrics = new Dictionary<string, double>();
        if (localPlayerWon)
            metrics.Add("win", 1);
        else
            metrics.Add("loss", 1);

        SrTelemetry.Instance.SaveEventOnServer("vsairesult", tags, metrics);
    }


}
