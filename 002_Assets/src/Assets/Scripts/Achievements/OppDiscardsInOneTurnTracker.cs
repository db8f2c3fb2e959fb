/*
 * Raises the stored maximum of opponent discards in one turn to this turn's count when larger,
 * then returns that maximum.
 */
using UnityEngine;
using com.belvaro;

public class OppDiscardsInOneTurnTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.OppDiscardsInThisTurn > game.Tracker.MaxOppDiscardsInOneTurn)
        {
            game.Tracker.MaxOppDiscardsInOneTurn = game.Tracker.OppDiscardsInThisTurn;
        }
        return game.Tracker.MaxOppDiscardsInOneTurn;
    }
}
