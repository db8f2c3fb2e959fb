/*
 * Campaign setters for one chapter: a boss whose authority gains become trade and whose losses
 * scrap cards, plus missions that reroute base scrapping, tax discards from hand, acquire a
 * trade-deck card each turn, double scrap rewards or cut ship costs.
 */
using System;

public class CampaignC8Boss: CampaignSetter {
    public virtual int CombatAmt => 6;

    public override bool IsChangeApplicable(GamePlayer p, PlayerVar pv, ref int newValue) {
        if (p.IsAi && pv == PlayerVar.Authority) {
            // A gain also adds the same amount to trade: going from 20 to 23 gives 3 trade, and
            // the gain still applies because true is always returned.
            int delta = newValue - p.authority;
            if (delta > 0) {
                p.game.SetTrade(p, p.trade + delta);
            } else if (delta < 0){
                // Each full CombatAmt of loss scraps the last card of the deck and the last of the
                // discard. With 6, a loss of 14 gives 2 rounds (up to 4 cards) and a loss of 5
                // gives none. Once both piles are empty, authority is forced to 0.
                int n = -delta / CombatAmt;
                for (int i = 0; i < n; ++i) {
                    if (p.deck.Count > 0)
                        p.game.ScrapCard(p.deck[p.deck.Count-1]);
                    if(p.discard.Count > 0)
                        p.game.ScrapCard(p.discard[p.discard.Count-1]);
                }

                if (p.deck.Count == 0 && p.discard.Count == 0)
                    newValue = 0;
            }
        }

        return true;
    }
}

public class CampaignC8BossHard : CampaignC8Boss {
    public override int CombatAmt => 9;
}

public class CampaignC8M1: CampaignSetter {
    public override bool ScrapCard(GameState gs, ref GameCard gc) {
        // A human-owned base is moved to discard instead of being scrapped, and true is returned
        // only on that path.
        if (gc.def.IsBase && gc.owner == gs.HumanPlayer) {
            gs.DiscardCard(gc, CardMovedReason.Discard);
            return true;
        }
        return false;
    }
}

public class CampaignC8M1Hard: CampaignSetter {
    public override bool ScrapCard(GameState gs, ref GameCard gc) {
        if (gc.def.IsBase && (gc.owner == gs.HumanPlayer || gc.owner == gs.AiPlayer)) {
            gs.DiscardCard(gc, CardMovedReason.Discard);
            return true;
        }
        return false;
    }
}

public class CampaignC8M2: CampaignSetter {
    public override void OnCardDiscarded(GameState gs, GameCard gc, CardLoc prev) {
        if (prev == CardLoc.Hand) {
            // Each discard from hand costs its owner 3 authority, never going below 1: 10 becomes
            // 7 and 2 becomes 1.
            gs.SetAuthority(gc.owner, Math.Max(gc.owner.authority - 3, 1));
        }
    }
}

public class CampaignC8M4: CampaignSetter {
    public override void EndTurn(GameState game) {
        if (game.mainDeck.Count > 0) {
            // Before the base end-of-turn, the last card in the trade deck list goes to the
            // current player's discard, if the deck has any.
            GameCard card = game.mainDeck[game.mainDeck.Count - 1];
            game.ActionTaker.ShowMessage("Acquiring " + card.def.name);
            game.AcquireCard(card, 0, CardLoc.Discard, true);
        }

        base.EndTurn(game);
    }
}

public class CampaignC8M5: CampaignSetter {
    public override void SetupCardDefs() {
        base.SetupCardDefs();

        ReplaceCardAbilities((def, ah, ab)=>{
            // Only scrap-triggered trade and combat abilities are rebuilt, at double value (2
            // becomes 4). Every other ability is returned unchanged.
            if (ah.trigger == CardAbilityTrigger.Scrap) {
                if (ab is AddTradeAbility)
                    return new AddTradeAbility((ab as AddTradeAbility).value * 2);
                if (ab is AddCombatAbility)
                    return new AddCombatAbility((ab as AddCombatAbility).value * 2);
            }

            return ab;
        });
    }
}

public class CampaignC8M6: CampaignSetter {
    public override void SetupCardDefs() {
        base.SetupCardDefs();
        foreach (GameCardDef def in CardDefs.Instance.cardDefs.Values) {
            if (def.IsShip)
                def.tradeCost = Math.Max(1, def.tradeCost - 2);
        }
    }
}
