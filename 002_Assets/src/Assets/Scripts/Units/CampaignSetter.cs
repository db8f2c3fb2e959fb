/*
 * Defaults in the delegates and virtual methods give standard play: five cards drawn, a discard at
 * each end of turn, scrapped cards moved to CardLoc.Null, outpost status taken from the card
 * definition and full trade cost. Subclasses change rules by overriding the virtual methods, and
 * each public delegate field can be replaced on its own. Per-turn state, AcquireToHandUsedThisTurn
 * and the once-per-turn ability ids, is cleared at each StartTurn. The two subclasses send
 * acquired bases to hand, and let an AI's authority fall only by a finishing blow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// The rules of a game. The base plays the ordinary game; each campaign mission's setter changes it,
// and a level's Lua hooks replace the actions and predicates.
public class CampaignSetter
{
    public Action<GameState> StartGameAction = gs => { };
    public Action<GameState> StartTurnAction = gs => { };
    public Action<GameCard> StartTurnCardAction = gc => { };
    public Action<GameState> EndTurnAction = gs => { };
    public Action<GameCard> PostPlayCardAction = gc => { };
    public Action<GameCard> PostScrapCardAction = gc => { };
    public Action<GameCard> PostScrapFromPlayAction = gc => { };
    public Action<GameCard> PostDestroyBaseAction = gc => { };
    public Action<GameCard> PostSelfScrapCardAction = gc => { };
    public Action<GameCard> PostAcquireCardAction = gc => { };
    public Action<GameState, GameCard> ScrapCardOverrideAction = (gs, gc) => gs.MoveCard(gc, CardLoc.Null, CardMovedReason.Scrap);
    public Action<GameState, GameCard, CardLoc, CardMovedReason> AcquireOverrideAction = LuaScripting.DefaultAcquire;
    public Func<GameState, bool> PlayAllBtnOverride = gs => false;
    public Func<GameCard, bool> IsAcquireToTopDeck = gc => false;
    public Func<GameCard, bool> IsAcquireToHand = gc => false;
    public Func<StarRealmsFaction, bool> IsPreventAllyAbility = f => false;
    public Func<bool> IsPlayerAttackable = () => true;
    public Func<GameCard, bool> BaseIsOutpost = gc => gc.def.isOutpost;
    public Func<GameCard, int> BaseExtraHealth = gc => 0;
    public Func<GameCard, int> AcquireDiscount = gc => 0;
    public Func<GameState, bool> DiscardAtEndOfTurn = gs => true;
    public Func<GameState, int> DrawCount = gs => 5;

    public bool ScrapCardOverridden;
    public bool PlayAllBtnOverridden;
    public bool AcquireToHandUsedThisTurn;
    /// <summary>
    /// Floor used for a discounted cost; see GetAcquireCost.
    /// </summary>
    public int AcquireMinCost = 1;

    /// <summary>
    /// Ability ids already used this turn; emptied by StartTurn.
    /// </summary>
    HashSet<string> mOncePerTurnUsed = new HashSet<string>();

    public virtual void SetupCardDefs()
    {
        CardDefs.Instance.Init();
    }

    public virtual void CreateTradeDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp)
    {
        CardDefs.Instance.CreateStartDeck(owner, deck, exp);
        deck.Shuffle(owner.Random);
    }

    /// <summary>
    /// An empty exclude list falls back to the plain overload; both overloads shuffle with the
    /// game's own Random.
    /// </summary>
    public virtual void CreateTradeDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp, StarRealmsFaction[] excludeFactions)
    {
        if (excludeFactions.Length == 0)
        {
            CreateTradeDeck(owner, deck, exp);
            return;
        }
        CardDefs.Instance.CreateStartDeck(owner, deck, exp, excludeFactions);
        deck.Shuffle(owner.Random);
    }

    public virtual void OnGameCreated(GameState gs)
    {
    }

    public virtual void StartTurn(GameState game)
    {
        // Per-turn flags are reset before the turn's hooks run, so the hooks see a fresh turn.
        AcquireToHandUsedThisTurn = false;
        mOncePerTurnUsed.Clear();
        StartTurnAction(game);
        // Iterates a copy of the permanents, so a card action that changes them does not break the
        // loop.
        foreach (var c in game.currentPlayer.mPermanents.ToList())
        {
            StartTurnCardAction(c);
        }
    }

    // discards the hand and what was played, and draws the next hand
    public virtual void EndTurn(GameState game)
    {
        // DrawCount sets the size of the next hand, 5 by default.
        game.DiscardPlayerCards(game.currentPlayer, DrawCount(game), CardMovedReason.Cleanup);
    }

    /// <summary>
    /// The base accepts every change; overrides may reject it or alter newValue through the ref.
    /// </summary>
    public virtual bool IsChangeApplicable(GamePlayer p, PlayerVar pv, ref int newValue)
    {
        return true;
    }

    public virtual bool IsCombatApplicable(GameState gs, int damage)
    {
        return true;
    }

    public virtual bool AcquireToHand(GameState gs, GameCard gc)
    {
        return false;
    }

    public virtual int GetAcquireCost(GameCard gc)
    {
        var cost = gc.def.tradeCost;
        var discount = AcquireDiscount(gc) + gc.discountCounters;
        // A discount never takes the cost below the lower of the card cost and AcquireMinCost.
        // Cost 5 with discount 2 gives max(1, 3) = 3, discount 10 gives max(1, -5) = 1, and cost 0
        // stays 0. With no positive discount the card cost is returned unchanged.
        return discount > 0 ? Math.Max(Math.Min(cost, AcquireMinCost), cost - discount) : cost;
    }

    // true when the setter has dealt with the card; else it is scrapped by ScrapCardOverrideAction
    public virtual bool ScrapCard(GameState gs, ref GameCard gc)
    {
        return false;
    }

    public virtual void OnCardDiscarded(GameState gs, GameCard gc, CardLoc prev)
    {
    }

    public virtual void OnPostCardAcquired(GameState gs, GameCard acquiredCard)
    {
        PostAcquireCardAction(acquiredCard);
    }

    // true the first time an ability of this id asks in a turn
    public bool CheckOncePerTurnAbility(string id)
    {
        // A repeat call with the same id returns false until StartTurn clears the set.
        return mOncePerTurnUsed.Add(id);
    }

    /// <summary>
    /// Rewrites every ability effect of every card definition in place on the shared CardDefs
    /// instance, passing the old effect to replace.
    /// </summary>
    protected void ReplaceCardAbilities(Func<GameCardDef, CardAbilityHolder, CardAbility, CardAbility> replace)
    {
        foreach (var def in CardDefs.Instance.cardDefs.Values)
        {
            foreach (var holder in def.Abilities)
            {
                holder.effect = replace(def, holder, holder.effect);
            }
        }
    }
}

public class CampaignAcquireBasesToHand : CampaignSetter
{
    /// <summary>
    /// Acquired bases go to hand; other cards keep the normal route.
    /// </summary>
    public override bool AcquireToHand(GameState gs, GameCard gc)
    {
        return gc.def.cardType == CardType.Base;
    }
}

public class CampaignC6Boss : CampaignSetter
{
    /// <summary>
    /// The AI's damage always applies. The human's damage applies only when it at least equals the
    /// opponent's authority: 15 damage against 20 authority is ignored, while 20 lands.
    /// </summary>
    public override bool IsCombatApplicable(GameState gs, int damage)
    {
        if (gs.currentPlayer.IsAi)
            return true;

        return damage >= gs.NextPlayer.authority;
    }

    /// <summary>
    /// Rejects any change that would leave an AI's authority above 0, so only a change to 0 or
    /// below applies: 30 to 25 is refused, while 5 to 0 goes through.
    /// </summary>
    public override bool IsChangeApplicable(GamePlayer p, PlayerVar pv, ref int newValue)
    {
        if (p.IsAi && pv == PlayerVar.Authority && newValue > 0)
            return false;

        return true;
    }
}
