/*
 * Raises the stored maximum trade gained in one turn to this turn's amount when larger, then
 * returns it.
 */
using UnityEngine;
using com.belvaro;

public class MaxTradeTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        if (game.Tracker.TradeGainedInThisTurn > game.Tracker.MaxTradeGainedInOneTurn)
        {
            game.Tracker.MaxTradeGainedInOneTurn = game.Tracker.TradeGainedInThisTurn;
        }
        return game.Tracker.MaxTradeGainedInOneTurn;
    }
}
