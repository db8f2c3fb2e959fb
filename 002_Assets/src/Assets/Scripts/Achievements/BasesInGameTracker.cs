/*
 * Counts the human player's permanents that are bases, outposts or heroes, as chosen by the
 * presence of attributes.
 */
using UnityEngine;
using System.Xml;

// count the number of bases on the board
public class BasesInGameTracker : ValueTracker
{
    bool lookForOutposts;
    bool lookForHero;
    bool lookForBase = true;

    /// <summary>
    /// Only presence is checked, not values; hero turns off base counting, so hero alone counts
    /// heroes and hero plus outpost counts heroes and outposts.
    /// </summary>
    public override void Parse(System.Xml.XmlNode n)
    {
        if (n.Attributes["outpost"] != null)
        {
            lookForOutposts = true;
        }
        if (n.Attributes["hero"] != null)
        {
            lookForHero = true;
            lookForBase = false;
        }
        base.Parse(n);
    }

    public override int GetTrackedValue(GameState game)
    {
        return game.HumanPlayer.mPermanents.FindAll(c => (lookForBase&&c.def.IsBase) || (lookForOutposts && c.def.isOutpost) || (lookForHero && c.def.cardType==CardType.Hero)).Count;
    }
}
