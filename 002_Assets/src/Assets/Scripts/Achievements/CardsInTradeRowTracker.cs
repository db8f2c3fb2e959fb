/*
 * Sums the cards showing in the centre row and the cards left in the main deck.
 */
using UnityEngine;
using com.belvaro;

public class CardsInTradeRowTracker : ValueTracker
{
    public override int GetTrackedValue(GameState game)
    {
        return game.Tracker.CardsInCenterRow.Count + game.Tracker.MainDeckCount;
    }
}
