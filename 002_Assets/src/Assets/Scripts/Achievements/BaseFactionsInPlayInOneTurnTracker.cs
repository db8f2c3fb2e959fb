/*
 * Raises the stored maximum of base factions in play in one turn to this turn's set size when
 * larger, and returns that maximum.
 */
using UnityEngine;
using com.belvaro;

public class BaseFactionsInPlayInOneTurnTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.BaseFactionsInPlayThisTurn.Count > game.Tracker.MaxBaseFactionsInPlayInOneTurn)
        {
            game.Tracker.MaxBaseFactionsInPlayInOneTurn = game.Tracker.BaseFactionsInPlayThisTurn.Count;
        }
        return game.Tracker.MaxBaseFactionsInPlayInOneTurn;
    }
}
