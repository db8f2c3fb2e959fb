/*
 * Returns the game tracker's StealthTowerCopies count unchanged as the value.
 */
using UnityEngine;
using com.belvaro;

public class StealthTowerCopyTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        return game.Tracker.StealthTowerCopies;
    }
}
