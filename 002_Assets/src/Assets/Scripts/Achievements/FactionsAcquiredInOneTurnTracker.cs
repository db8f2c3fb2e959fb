/*
 * Raises the stored maximum number of factions acquired in one turn to this turn's set size when
 * larger, and returns it.
 */
using UnityEngine;
using com.belvaro;

public class FactionsAcquiredInOneTurnTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.FactionsAcquiredThisTurn.Count > game.Tracker.MaxFactionsAcquiredInOneTurn)
        {
            game.Tracker.MaxFactionsAcquiredInOneTurn = game.Tracker.FactionsAcquiredThisTurn.Count;
        }
        return game.Tracker.MaxFactionsAcquiredInOneTurn;
    }
}
