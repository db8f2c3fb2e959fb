/*
 * Defines the hooks the battle board calls at game start, save, turn end and game end. They are
 * empty virtual methods for subclasses to override. BattleInfo carries the labels the board shows.
 * The default EndGame queues a delayed won or lost screen on ui.animController, and GetBattleInfo
 * builds generic labels from the current game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleInfo
{
    public BattleInfo() { }
    public string MainLabel { get; set; }
    public string TurnLabel { get; set; }
    public SelectedExpansions Expansions { get; set; }
    public bool isMission { get; set; }
    public string selexpPref { get; set; }
}

public class BattleBoardEventHandler
{
    public BattleBoardEventHandler()
    {
    }

    public virtual void StartGame(AppUi ui)
    {
    }

    public virtual void SaveGame(AppUi ui)
    {
    }

    public virtual void PreEndTurn(AppUi ui)
    {
    }

    public virtual void PostEndTurn(AppUi ui)
    {
    }

    public virtual void EndGame(AppUi ui, GamePlayer winner, EndGameReason reason)
    {
        // A win means the winner is the local player. Mission-completed endings wait 7 seconds
        // before showing the screen; any other reason shows it at once.
        ui.animController.Add(ui, ShowEndGameScreenAfterDelay(ui, winner == ui.LocalPlayer, reason == EndGameReason.MissionsCompleted ? 7.0f : 0.0f), true);
    }

    private IEnumerator ShowEndGameScreenAfterDelay(AppUi ui, bool won, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (won)
        {
            ui.wonScreen.SetActive(true);
        }
        else
        {
            ui.lostScreen.SetActive(true);
        }
    }

    public virtual BattleInfo GetBattleInfo(AppUi ui)
    {
        return new BattleInfo
        {
            MainLabel = "Objective: Defeat your opponent!",
            TurnLabel = string.Format("TURN {0}", ui.game.Tracker.Turn),
            Expansions = ui.game.StartExpansions,
            isMission = false,
            selexpPref = ui.game.IsPassAndPlay ? "selexp.passplay." : "selexp.vsai."
        };
    }
}
