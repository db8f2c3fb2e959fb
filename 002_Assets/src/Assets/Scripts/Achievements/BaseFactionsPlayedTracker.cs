/*
 * Returns how many entries BaseFactionsPlayed holds on the game tracker.
 */
using UnityEngine;
using com.belvaro;

public class BaseFactionsPlayedTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        return game.Tracker.BaseFactionsPlayed.Count;
    }
}
