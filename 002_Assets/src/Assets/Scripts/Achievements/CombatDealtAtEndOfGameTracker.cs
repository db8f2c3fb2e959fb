/*
 * Reports this turn's combat only when it is at least morethanValue and the current player's
 * opponent has no authority left; otherwise it reports 0.
 */
using UnityEngine;
using com.belvaro;

public class CombatDealtAtEndOfGameTracker : ValueTracker
{
    public override int GetTrackedValue(GameState game)
    {
        if (game.Tracker.CombatDealtInThisTurn >= morethanValue && game.GetOppPlayer(game.CurrentPlayer).authority <= 0)
        {
            return game.Tracker.CombatDealtInThisTurn;
        }
        return 0;
    }
}
