/*
 * Raises the stored maximum of ally abilities per turn to this turn's count when larger and
 * returns it: stored 2, this turn 4 gives 4.
 */
using UnityEngine;
using com.belvaro;

public class AllyAbilitiesInOneTurnTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.AllyAbilitiesInThisTurn > game.Tracker.MaxAllyAbilitiesInOneTurn)
        {
            game.Tracker.MaxAllyAbilitiesInOneTurn = game.Tracker.AllyAbilitiesInThisTurn;
        }
        return game.Tracker.MaxAllyAbilitiesInOneTurn;
    }
}
