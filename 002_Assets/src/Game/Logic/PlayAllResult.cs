/*
 * What a play-all attempt returns: an error text and a list of cards.
 */
using System.Collections.Generic;

public class PlayAllResult
{
    public string error;
    public List<GameCard> cards;
}
