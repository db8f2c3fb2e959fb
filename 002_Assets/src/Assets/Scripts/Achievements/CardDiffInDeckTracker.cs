/*
 * Returns how many more matching cards the human's full deck holds than the AI's. It uses the
 * first criterion that is set, in this order: card name, faction, faction list, exact cost, bases,
 * and otherwise the whole deck size.
 */
using UnityEngine;
using com.belvaro;
using System.Linq;

public class CardDiffInDeckTracker : CardInDeckTracker
{
    override public int GetTrackedValue(GameState game)
    {
        // Only the first card name is compared; card2 and card3 are ignored here.
        if (!string.IsNullOrEmpty(cardName))
        {
            int playerCardCount = game.HumanPlayer.TotalDeck.FindAll(c => c.def.name == cardName).Count;
            int aiCardCount = game.AiPlayer.TotalDeck.FindAll(c => c.def.name == cardName).Count;
            return playerCardCount - aiCardCount;
        }
        if (faction != null)
        {
            int playerCardCount = game.HumanPlayer.TotalDeck.FindAll(c => c.HasFaction(faction)).Count;
            int aiCardCount = game.AiPlayer.TotalDeck.FindAll(c => c.HasFaction(faction)).Count;
            return playerCardCount - aiCardCount;
        }
        if (factions!=null)
        {
             // With a faction list the smallest difference wins, so differences 2 and -1 give -1
             // and the weakest faction decides.
             return factions.Min(f=>
                {
                    int playerCardCount = game.HumanPlayer.TotalDeck.FindAll(c => c.HasFaction(f)).Count;
                    int aiCardCount = game.AiPlayer.TotalDeck.FindAll(c => c.HasFaction(f)).Count;
                    return playerCardCount - aiCardCount;
                });
        }
        if (!string.IsNullOrEmpty(cost))
        {
            // Unlike CardInDeckTracker, cost here means an exact trade cost match; results can be
            // negative.
            int playerCardCount = game.HumanPlayer.TotalDeck.FindAll(c => c.def.tradeCost == int.Parse(cost)).Count;
            int aiCardCount = game.AiPlayer.TotalDeck.FindAll(c => c.def.tradeCost == int.Parse(cost)).Count;
            return playerCardCount - aiCardCount;
        }
        if (IsBase)
        {
            int playerBaseCount = game.HumanPlayer.TotalDeck.FindAll(c => c.def.IsBase).Count;
            int aiBaseCount = game.AiPlayer.TotalDeck.FindAll(c => c.def.IsBase).Count;
            return playerBaseCount - aiBaseCount;
        }
        return game.HumanPlayer.TotalDeck.Count-game.AiPlayer.TotalDeck.Count;
    }
}
