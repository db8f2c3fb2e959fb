/*
 * Raises the stored maximum authority gained in one turn to this turn's amount when larger: stored
 * 5, this turn 8 returns 8.
 */
using UnityEngine;
using com.belvaro;

public class MaxAuthorityTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.AuthorityGainedInThisTurn > game.Tracker.MaxAuthorityGainedInOneTurn)
        {
            game.Tracker.MaxAuthorityGainedInOneTurn = game.Tracker.AuthorityGainedInThisTurn;
        }
        return game.Tracker.MaxAuthorityGainedInOneTurn;
    }
}
