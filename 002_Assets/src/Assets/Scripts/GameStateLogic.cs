/*
 * Maps the destination of an acquired card to its move reason; any destination other than Discard,
 * Base, Deck or Hand throws InvalidOperationException.
 */
using System;
using com.belvaro;

public static class GameStateLogic
{
    public static CardMovedReason GetAcquireReasonFromDest(CardLoc dest)
    {
        switch (dest)
        {
            case CardLoc.Discard:
                return CardMovedReason.Acquire;
            case CardLoc.Base:
                return CardMovedReason.AcquireToPlay;
            case CardLoc.Deck:
                return CardMovedReason.AcquireTopDeck;
            case CardLoc.Hand:
                return CardMovedReason.AcquireToHand;
            default:
                throw new InvalidOperationException();
        }
    }
}
