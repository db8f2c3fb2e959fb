/*
 * Implements abilities for special events, plus faction name constants. The targeted abilities
 * offer a card selection through GetSelection, and Process then applies the chosen cards. The
 * other abilities change authority or cards directly. WarpJumpEffect draws cards and then pushes a
 * TopOfDeckEffect limited to the cards just drawn.
 */
using System;
using System.Linq;
using com.belvaro;

public class BlackHoleEffect : TargetedCardAbility
{
	public override string GetDescription()
    {
        return "Black Hole";
    }

	public override TargetedCardSelection GetSelection(GameContext ctx)
	{
        string desc = "Black Hole: Discard up to two cards. Lose 4 authority for every card not discarded.";
        // The player may pick between zero and two cards from the current player's hand.
        return new TargetedCardSelection(desc, 0, 2, ctx.game.currentPlayer.hand, this, ctx.card);
	}

	public override void Process(GameContext ctx, CardAbilityInput[] inputs)
	{
        int count = inputs.Length;
        foreach(GameCard gc in inputs.Select(i => i.SelectedCard))
        {
            GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " discarding: " + gc.def.name);
            ctx.game.DiscardCard(gc, CardMovedReason.Discard);
            ctx.game.ActionTaker.ShowMessage("Black Hole: Discarding " + gc.def.name);
        }
        GamePlayer pl = ctx.game.currentPlayer;
        // Each card not discarded costs 4: one discard gives 4, none gives 8, two gives 0 and
        // skips the loss. Authority never drops below 1, so a player at 5 facing 8 ends at 1.
        int penalty = (2 - count) * 4;
        if( penalty > 0 )
        {
            ctx.game.ActionTaker.ShowMessage("Black Hole: Lose " + penalty + " Authority");
            ctx.game.SetAuthority(pl, Math.Max(1, pl.authority - penalty));
        }
	}
}
public class BombardmentEffect : TargetedCardAbility
{
    public override TargetedCardSelection GetSelection(GameContext ctx)
	{
        string desc = GetDescription();
        // Zero or one of the current player's bases may be chosen.
        return new TargetedCardSelection(desc, 0, 1, ctx.game.currentPlayer.RealBases.ToList(), this, ctx.card);
	}
    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
	{
        // dMsg goes to the game log, and lMsg is shown to the player.
        string dMsg = ctx.game.CurrentPlayer.name;
        string lMsg = GetLogDescription();
        // One selection discards that base; none costs 6 authority with a floor of 1; any other
        // count throws.
        if( inputs.Length == 1 )
        {
            GameCard gc = inputs.First().SelectedCard;
            dMsg += " discarding " + gc.def.name;
            lMsg += " Discarded " + gc.def.name;
            ctx.game.DiscardCard(gc, CardMovedReason.Discard);
        }
        else if( inputs.Length == 0 )
        {
            GamePlayer pl = ctx.game.currentPlayer;
            dMsg += " is not discarding any cards.";
            lMsg += " Lose 6 Authority";
            ctx.game.SetAuthority(pl, Math.Max(1, pl.authority - 6));
        }
        else
        {
            throw new NotImplementedException("An invalid selection was made");
        }
        GameLogScript.LogEntry(dMsg);
        ctx.game.ActionTaker.ShowMessage(lMsg);
    }
    public override string GetDescription()
    {
        return "Bombardment: Destroy a base or lose 6 authority.";
    }
    public virtual string GetLogDescription()
    {
        return "Bombardment:";
    }
}
public class GalacticSummitEffect : CardAbility
{
	public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        GameState gs = ctx.game;
        gs.ActionTaker.ShowMessage("Galactic Summit: +7 Authority");
        foreach (GamePlayer pl in gs.players)
        {
            // Every player gains 7 authority, but the tracker below adds 7 only once per use,
            // whatever the number of players.
            gs.SetAuthority(pl, pl.authority + 7);
        }
        ctx.game.Tracker.AuthorityGainedInThisTurn += 7;
    }
}
public class SupernovaEffect : CardAbility
{
	public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        GameState gs = ctx.game;
        gs.ActionTaker.ShowMessage("Supernova!");
        foreach(GamePlayer pl in gs.players)
        {
            // Each player loses 5 authority with a floor of 1, and then the whole center row is
            // scrapped.
            gs.SetAuthority(pl, Math.Max(1, pl.authority - 5));
        }
        gs.ScrapCards(gs.CenterRowCardList);
    }
}
public class TopOfDeckEffect : TargetedCardAbility
{
    public int discardCount;
    public int[] validIds;
    public TopOfDeckEffect() { }
    public TopOfDeckEffect(int adiscard, int[] avalidIds)
    {
        discardCount = adiscard;
        validIds = avalidIds;
    }
	public override TargetedCardSelection GetSelection(GameContext ctx)
	{
        string desc;
        if (discardCount == 1)
            desc = "Warp Jump: Put a card on top of your deck.";
        else
            desc = "Warp Jump: Put " + discardCount + " cards on top of your deck.";
        // Only hand cards whose ids are in validIds are offered, and minimum and maximum are both
        // discardCount, so exactly that many must be chosen.
        var cards = ctx.game.currentPlayer.hand.Where(gc => validIds.Contains(gc.CardId));
        return new TargetedCardSelection( desc, discardCount, discardCount, cards.ToList(), this, ctx.card );
	}

	public override void Process(GameContext ctx, CardAbilityInput[] inputs)
	{
        // An empty selection is only logged; no card moves.
        if (inputs.Length == 0)
        {
            GameLogScript.LogEntry(ctx.game.CurrentPlayer.name + " is not selecting any cards.");
        }
        foreach (GameCard gc in inputs.Select(inp => inp.SelectedCard))
        {
            ctx.game.ActionTaker.ShowMessage("Warp Jump: Card to top of deck");
            ctx.game.ToTopDeck(gc);
        }
	}
}
public class WarpJumpEffect : CardAbility
{
    public int DrawValue;
    public int TopOfDeckValue;
    public WarpJumpEffect()
    {
        DrawValue = 3;
        TopOfDeckValue = 2;
    }
    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        GamePlayer pl = ctx.game.currentPlayer;
        // The hand size and ids are taken before drawing so the newly drawn cards can be told
        // apart afterwards.
        int oldCount = pl.hand.Count;
        var oldIds = pl.hand.Select(c => c.CardId).ToList();
        //  Move DrawValue cards from top of deck to hand
        ctx.game.ActionTaker.ShowMessage("Warp Jump: Drawing " + DrawValue + " cards");
        ctx.game.DrawCards(pl, DrawValue);
        var newCards = pl.hand.Where(c => !oldIds.Contains(c.CardId)).ToList();
        // adjust is how much the hand actually grew, which can be less than DrawValue if fewer
        // cards are drawn.
        int adjust = pl.hand.Count - oldCount;
        if (adjust > 0)
        {
            var newIds = newCards.Select(c => c.CardId).ToArray();
            // With the defaults, three cards drawn give 2 cards to put back, and only one card
            // drawn gives 1; if nothing is drawn, no follow-up effect is pushed.
            int topOfDeckCount = Math.Min(TopOfDeckValue, adjust);
            AbilityEffect topOfDeck = new AbilityEffect(
                new TopOfDeckEffect(topOfDeckCount, newIds), ctx.card);
            ctx.game.PushEffect(pl, topOfDeck, true);
        }
    }
}
/// <summary>
/// Faction names as display strings.
/// </summary>
public class Factions
{
    public const string TradeFederation = "Federation";
    public const string MachineCult = "Machine Cult";
    public const string StarEmpire = "Star Empire";
    public const string Blob = "Blob";
}
