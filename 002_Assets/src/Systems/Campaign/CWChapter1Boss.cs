/*
 * Campaign setters for one chapter, each changing the rules through game hooks. The boss fires one
 * randomly chosen effect from a fixed table when the game is created and at each turn start. Other
 * missions add authority or a card at end of turn, lower costs and base health by editing the
 * shared card definitions, or discount the acquire price of particular trade-row slots.
 */
using System;

public class CWChapter1Boss : CampaignSetter {
    /// <summary>
    /// Table of twelve effects, each showing a popup and queueing abilities for the current player.
    /// The lambdas call only the static CreateEffect because an instance field initializer cannot
    /// reference the instance.
    /// </summary>
    Action<GameState>[] randomEffects = new Action<GameState>[] {
        (game)=>{
            game.DisplayMessage("Random effect: Draw a card. Blob Ally abilities trigger this turn",GameMessageType.Popup);
            CreateEffect(game, new DrawCardAbility(1));
            CreateEffect(game, new TriggerAllyAbility() { Faction = StarRealmsFaction.Blob });
        },
        (game)=>{
            game.DisplayMessage("Random effect: Draw 2 cards, then lose 6 Authority or destroy a base you control",GameMessageType.Popup);
            CreateEffect(game, new DrawCardAbility(2));
            CreateEffect(game, new ChapterNineBossBombardmentEffect());
        },
        (game)=>{
            game.DisplayMessage("Random effect: Discard and redraw up to 2 cards",GameMessageType.Popup);
            CreateEffect(game, new RecycleAbility() { Value = 2});
        },
        (game)=>{
            game.DisplayMessage("Random effect: You may scrap a card in your discard pile. Machine Cult ally abilities trigger this turn",GameMessageType.Popup);
            CreateEffect(game, new ScrapDiscardAbility());
            CreateEffect(game, new TriggerAllyAbility() { Faction = StarRealmsFaction.Machine_Cult});
        },
        (game)=>{
            game.DisplayMessage("Random effect: You may destroy target base and/or scrap a card in the trade row",GameMessageType.Popup);
            CreateEffect(game, new DestroyTargetBaseAbility());
            CreateEffect(game, new ScrapCenterRowAbility());
        },
        (game)=>{
            game.DisplayMessage("Random effect: Acquire a ship of up to 4 cost for free.",GameMessageType.Popup);
            CreateEffect(game, new AcquireFreeAbility() { MaxCost = 4, acquireFilter = AcquireEffectFilter.Ship});
        },
        (game)=>{
            game.DisplayMessage("Random effect: Gain 2 Trade. Put the next base you acquire this turn directly into play.",GameMessageType.Popup);
            CreateEffect(game, new NextAcquireAbility() { destination = CardLoc.Base, acquireFilter = AcquireEffectFilter.Base});
            CreateEffect(game, new AddTradeAbility(2));
        },
        (game)=>{
            game.DisplayMessage("Random effect: You may return target base from play to its owner's hand",GameMessageType.Popup);
            CreateEffect(game, new ReturnTargetBaseAbility());
        },
        (game)=>{
            game.DisplayMessage("Random effect: Gain 4 combat",GameMessageType.Popup);
            CreateEffect(game, new AddCombatAbility(4));
        },
        (game)=>{
            game.DisplayMessage("Random effect: Your opponent discards a card. Star Empire Ally abilities trigger this turn",GameMessageType.Popup);
            CreateEffect(game, new DiscardCardAbility(1));
            CreateEffect(game, new TriggerAllyAbility() { Faction = StarRealmsFaction.Star_Empire });
        },
        (game)=>{
            game.DisplayMessage("Random effect: Gain 6 Authority. Trade Federation Ally abilities trigger this turn",GameMessageType.Popup);
            CreateEffect(game, new AddAuthorityAbility(6));
            CreateEffect(game, new TriggerAllyAbility() { Faction = StarRealmsFaction.Trade_Federation });
        },
        (game)=>{
            game.DisplayMessage("Random effect: You may scrap a card in your hand. Machine Cult ally abilities trigger this turn", GameMessageType.Popup);
            CreateEffect(game, new ScrapHandAbility());
            CreateEffect(game, new TriggerAllyAbility() { Faction = StarRealmsFaction.Machine_Cult });
        },
    };

    /// <summary>
    /// Queues an ability as an effect with no source card, after the game assigns it an id. Every
    /// call here omits pl, so the target is always the player whose turn it is.
    /// </summary>
    static void CreateEffect(GameState game, CardAbility ab, GamePlayer pl = null) {
        if (pl == null)
            pl = game.currentPlayer;

        game.AllocateAbilityId(ab);
        game.PushEffect(pl, new AbilityEffect(ab, null), false);
    }

    /// <summary>
    /// The boss effect fires once at creation, after the base setup, and again at every turn start,
    /// whether the current player is the human or the AI.
    /// </summary>
    public override void OnGameCreated(GameState gs) {
        base.OnGameCreated(gs);
        CreateRandomEffect(gs);
    }

    public override void StartTurn(GameState game) {
        base.StartTurn(game);
        CreateRandomEffect(game);
    }

    void CreateRandomEffect(GameState gs) {
        // The index comes from the game's own random source, bounded by the table length, so a new
        // entry joins the draw with no other change.
        int idx = gs.Random.Range(randomEffects.Length);
        randomEffects[idx].Invoke(gs);
    }

}

public class CWChapter1Mission1CampaignSetter : CampaignSetter {
    public override void EndTurn(GameState game) {
        base.EndTurn(game);
        // Only a human gains, so a human ending a turn on 40 authority moves to 42 while the AI's
        // total stays the same.
        if (!game.currentPlayer.IsAi) { 
            game.SetAuthority(game.CurrentPlayer, game.CurrentPlayer.authority + 2);
        }
    }
}

public class CWChapter1Mission3CampaignSetter : CampaignSetter {
    public override void EndTurn(GameState game) {
        base.EndTurn(game);
        // The extra card goes to the player who just ended the turn, and it is drawn after the
        // base end-of-turn handling.
        game.DrawCard(game.currentPlayer);
    }
}

public class CWChapter1Mission4CampaignSetter : CampaignSetter {
    public override void SetupCardDefs() {
        base.SetupCardDefs();

        // Edits the shared definitions in place. Trade Federation ships cost 1 less and every base
        // loses 1 health, both floored at 1, so a 1-cost ship stays at 1 and a 5-health base drops
        // to 4.
        foreach (GameCardDef def in CardDefs.Instance.cardDefs.Values) {
            if (def.IsFaction(StarRealmsFaction.Trade_Federation) && def.cardType == CardType.Ship)
                def.tradeCost = Math.Max(1, def.tradeCost - 1);

            if (def.cardType == CardType.Base)
                def.health = Math.Max(1, def.health - 1);
        }
    }
}

public class CWChapter1Mission4CampaignSetterHard : CampaignSetter {
    public override void SetupCardDefs() {
        base.SetupCardDefs();

        foreach (GameCardDef def in CardDefs.Instance.cardDefs.Values) {
            if (def.IsFaction(StarRealmsFaction.Trade_Federation) && def.cardType == CardType.Ship)
                def.tradeCost = Math.Max(1, def.tradeCost - 1);

            // The hard variant takes 2 health, still floored at 1, so 5 becomes 3 while 2 and 3
            // both end at 1.
            if (def.cardType == CardType.Base)
                def.health = Math.Max(1, def.health - 2);
        }
    }
}

public class CWChapter1Mission5CampaignSetter : CampaignSetter {
    public override int GetAcquireCost(GameCard gc) {
        // Only the card in the first trade-row slot is discounted, matched by reference. A 3-cost
        // card there costs 2, and costs 3 in any other slot.
        if (gc == gc.game.centerRow[0])
            return Math.Max(1, gc.def.tradeCost - 1);
        return gc.def.tradeCost;
    }
}

public class CWChapter1Mission5CampaignSetterHard : CampaignSetter {
    public override int GetAcquireCost(GameCard gc) {
        // Discounts slot 0 and slot 4 by 1, floored at 1.
        if (gc == gc.game.centerRow[0] || gc == gc.game.centerRow[4])
            return Math.Max(1, gc.def.tradeCost - 1);
        return gc.def.tradeCost;
    }
}
