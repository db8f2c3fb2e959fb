/*
 * Raises the stored per-turn maximum of bases destroyed only in single-player human games;
 * otherwise the stored value is returned as it stands.
 */
using UnityEngine;
using com.belvaro;

public class BasesDestroyedInOneTurnTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.IsSinglePlayerHuman && game.Tracker.BasesDestroyedInThisTurn > game.Tracker.MaxBasesDestroyedInOneTurn)
        {
            game.Tracker.MaxBasesDestroyedInOneTurn = game.Tracker.BasesDestroyedInThisTurn;
        }
        return game.Tracker.MaxBasesDestroyedInOneTurn;
    }
}
