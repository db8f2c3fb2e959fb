/*
 * Raises the stored maximum of base factions played in one turn to this turn's set size when
 * larger, and returns that maximum.
 */
using UnityEngine;
using com.belvaro;

public class BaseFactionsPlayedInOneTurnTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.BaseFactionsPlayedThisTurn.Count> game.Tracker.MaxBaseFactionsPlayedInOneTurn)
        {
            game.Tracker.MaxBaseFactionsPlayedInOneTurn = game.Tracker.BaseFactionsPlayedThisTurn.Count;
        }
        return game.Tracker.MaxBaseFactionsPlayedInOneTurn;
    }
}
