/*
 * Raises the stored maximum combat gained in one turn to this turn's gain when larger, then
 * returns that maximum.
 */
using UnityEngine;
using com.belvaro;

public class MaxCombatGainedTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.CombatGainedInThisTurn > game.Tracker.MaxCombatGainedInOneTurn)
        {
            game.Tracker.MaxCombatGainedInOneTurn = game.Tracker.CombatGainedInThisTurn;
        }
        return game.Tracker.MaxCombatGainedInOneTurn;
    }
}
