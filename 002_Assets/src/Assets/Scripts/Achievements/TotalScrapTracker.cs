/*
 * Returns the game tracker's TotalScrapHandDiscard count unchanged as the value.
 */
using UnityEngine;
using com.belvaro;

public class TotalScrapTracker : ValueTracker
{
    public override int GetTrackedValue(GameState game)
    {
        return game.Tracker.TotalScrapHandDiscard;
    }
}
