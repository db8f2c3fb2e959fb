/*
 * Plays and resumes single-player campaign levels from a save file with one encrypted line per
 * record. The first line is the start record and each later line is a move. A new game truncates
 * the file and writes the record. Loading rebuilds the level from the record and replays the
 * moves, either at once or later on the UI. Ending the game stops saving, deletes the file, shows
 * the star panel or lost screen and sends a telemetry event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Xml;

class CampaignStartRec
{
    public string level;
    public SinglePlayerNewGameInfo info;
    public int seed;
    public string chapter;
}

class BattleboardCampaignHandler : BattleBoardEventHandler
{
    /// <summary>
    /// Key bytes for the AES encrypter used outside dev builds. Reading needs the same encrypter
    /// choice that wrote the file.
    /// </summary>
    static byte[] encbytes = new byte[16] { 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0 };

    /// <summary>
    /// No-op defaults until setupFuncs, which both constructors call, swaps in the file-backed
    /// versions.
    /// </summary>
    System.Action<string> mSaveMoveFunc = (string s) => { };
    System.Action<AppUi> mStartGameFunc = (AppUi ui) => {};
    System.Action mEndGameFunc = () => { };
    
    public BattleboardCampaignHandler(string level, string chapter, SinglePlayerNewGameInfo info, SaveGameManagerFile file)
    {
        GameLogScript.Clear();
        var rec = new CampaignStartRec {
            level = level,
            info = info,
            seed = QualeniaRandom.GenerateRandomSeed(),
            chapter = chapter
        };
        var game = new GameState();
        GameStateInitializer.StartSinglePlayerLevel(game, rec.level, rec.info, rec.seed, chapter);

        var filename = file.Filename;
        setupFuncs(filename, CreateEncrypter());
        File.WriteAllText(filename, string.Empty);
        mSaveMoveFunc(JsonConvert.SerializeObject(rec));
        mStartGameFunc = (AppUi ui) => StartGame(ui, game, rec, mSaveMoveFunc, true, null);
    }

    public BattleboardCampaignHandler(SaveGameManagerFile file, bool replay = false)
    {
        var filename = file.Filename;
        var lines = File.ReadAllLines(filename);
        var encrypter = CreateEncrypter();
        setupFuncs(filename, encrypter);

        var rec = JsonConvert.DeserializeObject<CampaignStartRec>(encrypter.Decrypt(lines[0]));
        GameLogScript.Clear();
        var game = new GameState();
        GameStateInitializer.StartSinglePlayerLevel(game, rec.level, rec.info, rec.seed, rec.chapter);
        // Events start here, before any replay, so StartGame is later told not to start them
        // again.
        game.StartGameEvents();

        var serializer = new GameMoveJsonSerializer();
        // Blank lines, such as one left after the final newline, are skipped. The query is lazy,
        // so moves are decrypted and deserialized only when enumerated.
        var moves = lines.Skip(1).Where(l => !string.IsNullOrEmpty(l)).Select(l => serializer.Deserialize(encrypter.Decrypt(l)));
        mStartGameFunc = (AppUi ui) => StartGame(ui, game, rec, mSaveMoveFunc, false, replay ? moves : null);
        // Without replay the moves run now with no UI, so only the state and the log advance. With
        // replay they run in StartGame, and their view actions play on the UI.
        if (!replay)
        {
            ReplayMoves(moves, game, null);
        }
    }

    static QualeniaEncrypter CreateEncrypter()
    {
        QualeniaEncrypter encrypter;
        if (PlatformSpecificObject.IsDevBuild)
        {
            encrypter = new QualeniaNullEncrypter();
        }
        else
        {
            encrypter = new QualeniaAesEncrypter(encbytes, "CAMPAIGN_PASSPHRASE", 1000);
        }
        return encrypter;
    }

    void setupFuncs(string filename, QualeniaEncrypter encrypter)
    {
        // Shared by both closures: once mEndGameFunc sets it, later saves are dropped, so a move
        // saved after the end does not recreate the deleted file.
        bool ended = false;
        mSaveMoveFunc = s =>
        {
            if (!ended)
            {
                File.AppendAllText(filename, encrypter.Encrypt(s) + "\n");
            }
        };
        mEndGameFunc = () =>
        {
            ended = true;
            File.Delete(filename);
        };
    }

    /// <summary>
    /// Logs and executes each move, then drains the view actions it produced. These actions are
    /// always logged but applied only when a UI is given.
    /// </summary>
    static void ReplayMoves(IEnumerable<GameMove> moves, GameState game, AppUi ui)
    {
        foreach (var move in moves)
        {
            GameLogScript.LogMove(move, game);
            move.Execute(game);
            var vactions = game.RetrieveViewActions();
            foreach (var vaction in vactions)
            {
                GameLogScript.LogViewAction(vaction);
                if (ui != null)
                {
                    vaction.TakeAction(ui);
                }
            }
        }
    }

    static void StartGame(AppUi ui, GameState game, CampaignStartRec rec,
        System.Action<string> saveFunc, bool startEvents, IEnumerable<GameMove> replayMoves)
    {
        // View seed from the level name, summing each character code times its 1-based position.
        // For "ab" that is 1*97 + 2*98 = 293, so a level gets the same value each time.
        int seed = 0;
        for (int idx = 0; idx < rec.level.Length; ++idx)
        {
            seed += (idx + 1) * rec.level[idx];
        }
        ui.SetupGame(game, game.HumanPlayer, seed);
        var controller = ui.GetComponent<AiGameController>();
        controller.SaveMoveFunc = s =>
        {
            saveFunc(s);
        };
        controller.Setup(game, ui);
        ui.gameController = controller;
        ui.achievementButton.gameObject.SetActive(true);
        ui.ResetUi(true);
        if (startEvents)
        {
            game.StartGameEvents();
        }
        // Replay runs after events have started and before the controller starts, so play resumes
        // from the replayed state.
        if (replayMoves != null)
        {
            ReplayMoves(replayMoves, game, ui);
        }
        ui.gameController.StartGame();
        ui.SetLoyaltyImages();
    }

    public override void StartGame(AppUi ui)
    {
        base.StartGame(ui);
        mStartGameFunc(ui);
    }

    public override void EndGame(AppUi ui, GamePlayer winner, EndGameReason reason)
    {
        // Runs first, so saving is off and the save file is gone before the end sequence.
        mEndGameFunc();
        bool won = winner == ui.LocalPlayer;
        GameState state = ui.game;
        if (won)
        {
            CompleteSinglePlayer(ui, state.LevelStr);
        }
        else
        {
            base.EndGame(ui, winner, reason);
        }

        var tags = new Dictionary<string, string>();
        tags.Add("level", state.StartLevel);
        tags.Add("chapter", state.StartChapter);

        var metrics = new Dictionary<string, double>();
        if (won)
        {
            metrics.Add("win", 1.0);
        }
        else
        {
            metrics.Add("loss", 1.0);
        }

        SrTelemetry.Instance.SaveEventOnServer("campaignresult", tags, metrics);
    }

    public void RepresentEarnedCard(LevelReward reward)
    {
        var panel = Object.FindObjectOfType<EndGameScreen>();
        panel.SetWonCard(reward.RewardedCardName, reward.count);
        panel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Tracks achievements to get the star count, marks the level complete and disables input. It
    /// then shows the backdrop; the backdrop's callback shows the star panel, whose own callback
    /// returns to the main menu.
    /// </summary>
    void CompleteSinglePlayer(AppUi ui, string level)
    {
        int stars = Achievements.Instance.TrackAchievements(ui.game);
        LevelReward rwd = LevelManager.Instance.MarkComplete(level);
        ui.NullInput();
        AchievementPanel panel = Object.FindObjectOfType<AchievementPanel>();
        panel.ShowBackdropInvisible(() =>
        {
            panel.Show(stars, true, () =>
            {
                ui.BackToMainMenu();
            });
        }, 3f);
    }

    public override BattleInfo GetBattleInfo(AppUi ui)
    {
        GameState state = ui.game;
        XmlDocument doc = new XmlDocument();
        // The level XML supplies the turn header from the cutscene header attribute and the
        // mission text, one line per ingametext paragraph. With no paragraphs the generic
        // objective is used. Turn 3 with header H gives "TURN 3 - H".
        doc.LoadXml(AppUtils.LoadTextResource(state.LevelStr, "xml"));
        string turStr = state.Tracker.Turn.ToString();
        string secStr = doc.SelectSingleNode("level/cutscene/@header").Value;
        var ctxNodes = doc.SelectNodes("level/ingametext/p");
        string ctxStr = string.Empty;
        foreach (XmlNode node in ctxNodes)
        {
            ctxStr += node.InnerText + "\n";
        }
        if (ctxStr.Length == 0)
        {
            ctxStr = "Objective: Defeat your opponent!";
        }
        return new BattleInfo
        {
            TurnLabel = string.Format("TURN {0} - {1}", turStr, secStr),
            MainLabel = ctxStr,
            isMission = true,
            selexpPref = string.Empty
        };
    }
}
