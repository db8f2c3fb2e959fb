/*
 * Returns the game tracker's BasesDestroyedWithoutCombat count unchanged.
 */
using UnityEngine;
using com.belvaro;

public class BasesDestroyedWithoutCombatTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        return game.Tracker.BasesDestroyedWithoutCombat;
    }
}
