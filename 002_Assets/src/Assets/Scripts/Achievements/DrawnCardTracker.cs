/*
 * Raises the stored maximum of extra cards drawn per turn to this turn's count when larger, and
 * returns that maximum.
 */
using UnityEngine;
using com.belvaro;

public class DrawnCardTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.AdditionalDrawnCards < game.Tracker.AddDrawnCardsThisTurn)
        {
            game.Tracker.AdditionalDrawnCards = game.Tracker.AddDrawnCardsThisTurn;
        }
        return game.Tracker.AdditionalDrawnCards;
    }
}
