/*
 * Returns game.Tracker.TurnThatPlayedGambit unchanged as the tracked value.
 */
using UnityEngine;
using com.belvaro;

public class GambitUsedTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        return game.Tracker.TurnThatPlayedGambit;
    }
}
