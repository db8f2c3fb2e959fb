/*
 * Achievement condition that holds when every name in the comma-separated card attribute matches
 * at least one card in the human player's total deck.
 */
using System.Linq;
using UnityEngine;
using System.Xml;

public class ExactCardInDeckTracker : AchievementTracker
{
    string[] mCards;

	public override bool IsAchieved(GameState game)
	{
	    foreach (var cn in mCards)
	    {
	        var found = game.HumanPlayer.TotalDeck.Any(c => c.def.name == cn);
            if (!found) return false;
	    }
	    return true;
	}

	public override void Parse(XmlNode n)
	{
        mCards = n.Attributes["card"].Value.Split(',');
	}
}
