/*
 * Counts distinct non-Unaligned factions among all cards the tracker recorded as scrapped.
 * Multi-faction cards add each of their factions, so two A cards and one A-B card give 2.
 */
using UnityEngine;
using System.Collections.Generic;
using com.belvaro;

public class ScrapDifFactionsTracker : ValueTracker
{
    override public int GetTrackedValue(GameState game)
    {
        HashSet<StarRealmsFaction> factions = new HashSet<StarRealmsFaction>();
        game.Tracker.ScrappedCards.ForEach(card =>
        {
            foreach (StarRealmsFaction faction in card.def.factions)
            {
                if (faction != StarRealmsFaction.Unaligned)
                {
                    factions.Add(faction);
                }
            }
        });
        return factions.Count;
    }
}
