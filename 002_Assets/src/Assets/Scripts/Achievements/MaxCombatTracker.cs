/*
 * Raises the stored maximum combat dealt in one turn to this turn's amount when larger, then
 * returns it.
 */
using UnityEngine;
using com.belvaro;

public class MaxCombatTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.CombatDealtInThisTurn > game.Tracker.MaxCombatDealtInOneTurn)
        {
            game.Tracker.MaxCombatDealtInOneTurn = game.Tracker.CombatDealtInThisTurn;
        }
        return game.Tracker.MaxCombatDealtInOneTurn;
    }
}
