/*
 * Counts the distinct factions among the human player's base cards that sit in CardLoc.Base and
 * have at least one main faction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DiffFactionBasesInPlayTracker : ValueTracker
{
	public override int GetTrackedValue(GameState game)
	{
		var uniqueFactions = new HashSet<StarRealmsFaction>();
		var allCardsInPlay = game.HumanPlayer.AllCardsInPlay;
		var cardsInPlay = allCardsInPlay.Where(card =>
			card.def.factions.Where(f => f.IsMainFaction).Count() > 0 && card.def.cardType == CardType.Base && card.loc == CardLoc.Base);
		
		foreach (GameCard card in cardsInPlay)
		{
			// Every faction of a qualifying card goes into the set, not only its main ones. Bases
			// of factions {A} and {A,B} give 2.
			HashSet<StarRealmsFaction> factionHashSet = card.def.factions.Select(faction => faction).ToHashSet<StarRealmsFaction>();
			uniqueFactions.UnionWith(factionHashSet);
		}

		return uniqueFactions.Count;
	}

}

public static class HashSetExtensions
{
	/// <summary>
	/// Duplicates collapse as the set is built.
	/// </summary>
	public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
	{
		return new HashSet<T>(source);
	}
}
