/*
 * Debugging helpers for a GameState. Serialize writes an indented, YAML-like text dump of the
 * seed, the turn, each player's card piles, the center row and the main deck. ValidateState throws
 * InvalidOperationException when any player's hand, discard, deck, permanents or missions list
 * holds a card whose loc field disagrees with that list. It also throws when the permanents list
 * repeats a card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class GameStateDebug
{
    /// <summary>
    /// Writes one "- card" entry per card, indented by tabs spaces (a count of spaces, not tab
    /// characters), with id, name and loc two spaces deeper; an empty sequence writes nothing.
    /// </summary>
    static void Serialize(StringBuilder sb, int tabs, IEnumerable<GameCard> cards)
    {
        foreach (var gc in cards)
        {
            sb.AppendLine(new string(' ', tabs) + "- card");
            sb.AppendLine(new string(' ', tabs+2) + "id: " + gc.CardId);
            sb.AppendLine(new string(' ', tabs+2) + "name: " + gc.def.name);
            sb.AppendLine(new string(' ', tabs+2) + "loc: " + gc.loc.ToString());
        }
    }
    public static string Serialize(this GameState game)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("- game:");
        sb.AppendLine("  seed: " + game.Random.Seed);
        sb.AppendLine("  turn: " + game.Tracker.Turn);

        foreach (var player in game.players)
        {
            sb.AppendLine("- player");
            sb.AppendLine("  name: " + player.name);
            sb.AppendLine("  auth: " + player.authority);
            sb.AppendLine("  hand: ");
            Serialize(sb, 4, player.hand);
            sb.AppendLine("  discard: ");
            Serialize(sb, 4, player.discard);
            sb.AppendLine("  permanents: ");
            Serialize(sb, 4, player.Permanents);
            sb.AppendLine("  played: ");
            Serialize(sb, 4, player.played);
            sb.AppendLine("  deck: ");
            Serialize(sb, 4, player.deck);
        }

        sb.AppendLine("- centerRow");
        Serialize(sb, 2, game.CenterRowCardList);
        
        sb.AppendLine("- tradeRow");
        // The main deck is written under the tradeRow heading.
        Serialize(sb, 2, game.mainDeck);

        return sb.ToString();
    }

    public static void ValidateNoDuplicates(List<GameCard> cards)
    {
        // Groups use GameCard's default equality, so the same card appearing twice in the list
        // makes a group with a count above one.
        var dups = cards.GroupBy(s => s).Where(g => g.Count() > 1);
        if (dups.Any())
        {
            throw new InvalidOperationException();
        }
    }

    public static void ValidateLoc(List<GameCard> cards, CardLoc loc)
    {
        // Only the first mismatching card is named in the message; an empty list always passes.
        var invalid = cards.FirstOrDefault(c => c.loc != loc);
        if (invalid != null)
        {
            throw new InvalidOperationException(
                "Invalid loc " +
                loc.ToString() +
                " for " +
                invalid.def.name);
        }
    }

    public static void ValidateState(this GameState game)
    {
        foreach (var player in game.players)
        {
            ValidateLoc(player.hand, CardLoc.Hand);
            ValidateLoc(player.discard, CardLoc.Discard);
            ValidateLoc(player.deck, CardLoc.Deck);
            // Permanents must all be at Base, and only this list is checked for duplicates; the
            // played list is not checked here.
            ValidateLoc(player.mPermanents, CardLoc.Base);
            ValidateLoc(player.mMissions, CardLoc.Missions);
            ValidateNoDuplicates(player.mPermanents);
        }
    }
}
