/*
 * Returns missions used by the human player in single-player games, and otherwise by the current
 * player.
 */
using UnityEngine;
using com.belvaro;

public class MissionsCompletedTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        return game.MissionsUsed(game.IsSinglePlayerGame ? game.HumanPlayer : game.currentPlayer);
    }
}
