/*
 * Counts distinct factions across the human player's full deck, ignoring Unaligned. A
 * multi-faction card adds each of its factions, so cards of A, of A and B, and an Unaligned card
 * give 2.
 */
using UnityEngine;
using System.Collections.Generic;
using com.belvaro;

public class DiffFactionInDeckTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        HashSet<StarRealmsFaction> differentFactions = new HashSet<StarRealmsFaction>();
        game.HumanPlayer.TotalDeck.ForEach(card =>
        {
            foreach (StarRealmsFaction faction in card.def.factions)
            {
                if (faction != StarRealmsFaction.Unaligned)
                {
                    differentFactions.Add(faction);
                }
            }
        });
        return differentFactions.Count;
    }
}
