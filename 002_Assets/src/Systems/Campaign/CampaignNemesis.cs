/*
 * Two setters that script the AI's whole turn. At its start the trade row is rotated, and the
 * faction of the returned card picks a bonus. The AI then attacks the opponent directly when it
 * can, otherwise it knocks down the sturdiest reachable cards, and the turn is ended from inside
 * the hook. Both setters turn base-destroy abilities into 3 combat and forced discards into a
 * redraw of the same count.
 */
using System.Collections.Generic;
using System.Linq;

public class CampaignNemesis : CampaignSetter {
    public override void SetupCardDefs() {
        base.SetupCardDefs();

        ReplaceCardAbilities((def, ah, ab) => {
            if (ab is DestroyTargetBaseAbility)
                return new AddCombatAbility(3);

            if (ab is DiscardCardAbility) {
                DiscardCardAbility dca = (DiscardCardAbility)ab;
                return new RecycleAbility() {
                    Value = dca.Value
                };
            }

            return ab;
        });
    }

    public override void StartTurn(GameState game) {
        // A human's turn starts normally, and everything below runs only for the AI.
        if (!game.currentPlayer.IsAi)
            return;

        GameCard gc = game.RotateCenterRow();
        if (gc != null) {
            GameContext ctx = new GameContext(gc, "play");
            // Star Empire queues a discard of 2 for the opponent, Trade Federation heals 5, Blob
            // destroys a random opposing base (or gives 3 combat if there is none), and Machine
            // Cult puts a random card from the opponent's hand on top of their deck. A null card
            // gives nothing.
            if (gc.def.IsFaction(StarRealmsFaction.Star_Empire)) {
                game.DiscardAtStart(game.NextPlayer, 2, ctx);
                game.ActionTaker.ShowMessage("Discard 2", ctx);
            } else if (gc.def.IsFaction(StarRealmsFaction.Trade_Federation)) {
                game.SetAuthority(game.currentPlayer, game.currentPlayer.authority + 5, ctx);
            } else if (gc.def.IsFaction(StarRealmsFaction.Blob)) {
                List <GameCard> bases = game.NextPlayer.RealBases.ToList();
                if (bases.Count > 0) {
                    game.ActionTaker.ShowMessage("Destroying random base", ctx);
                    int idx = game.Random.Range(bases.Count);
                    game.DiscardCard(bases[idx], CardMovedReason.Destroy);
                } else {
                    game.SetCombat(game.currentPlayer, game.currentPlayer.combat + 3, ctx);
                }
            } else if (gc.def.IsFaction(StarRealmsFaction.Machine_Cult)) {
                game.ActionTaker.ShowMessage("Random card to top of deck", ctx);
                int idx = game.Random.Range(game.NextPlayer.hand.Count);
                game.ToTopDeck(game.NextPlayer.hand[idx]);
            }
        }

        // A Viper is added to the AI's hand, then every card in hand, the Viper included, adds 1
        // combat credited to that card, so a 4-card hand gives 5.
        game.CreateCardIntoGame("Viper", game.currentPlayer, game.currentPlayer.hand, CardLoc.Hand);
        foreach (GameCard card in game.currentPlayer.hand)
            game.SetCombat(game.currentPlayer, game.currentPlayer.combat + 1, new GameContext(card, "play"));

        // Attacks the player and stops once they are attackable. Until then it hits the
        // highest-health opposing card its combat can reach, and stops when no card qualifies.
        while (true) {
            if (game.IsPlayerAttackable(game.NextPlayer)) {
                game.AttackCard(null);
                break;
            } else {
                GameCard tgt = game.GetAttackableCards(game.NextPlayer, game.currentPlayer.combat).OrderByDescending(c=>c.def.health).FirstOrDefault();
                if (tgt != null)
                    game.AttackCard(tgt);
                else
                    break;
            }
        }

        game.EndTurn();
    }

    public override void EndTurn(GameState game) {
        // The base end-of-turn runs only for the human.
        if (game.currentPlayer.IsAi)
            return;

        base.EndTurn(game);
    }
}

public class CampaignPirates : CampaignSetter {
    public override void SetupCardDefs() {
        base.SetupCardDefs();

        ReplaceCardAbilities((def, ah, ab) => {
            if (ab is DestroyTargetBaseAbility)
                return new AddCombatAbility(3);

            if (ab is DiscardCardAbility) {
                DiscardCardAbility dca = (DiscardCardAbility)ab;
                return new RecycleAbility() {
                    Value = dca.Value
                };
            }

            return ab;
        });
    }

    public override void StartTurn(GameState game) {
        if (!game.currentPlayer.IsAi)
            return;

        GameCard gc = game.RotateCenterRow();
        if (gc != null) {
            GameContext ctx = new GameContext(gc, "play");
            if (gc.def.IsFaction(StarRealmsFaction.Star_Empire)) {
                // Bonuses scale with the rotated card's cost. Star Empire gives twice the cost in
                // combat plus a discard of 2, Trade Federation twice the cost in combat and in
                // authority, and Blob three times the cost in combat, so a 4-cost Blob card gives
                // 12.
                game.SetCombat(game.currentPlayer, game.currentPlayer.combat + gc.def.tradeCost * 2, ctx);
                game.DiscardAtStart(game.NextPlayer, 2, ctx);
                game.ActionTaker.ShowMessage("Discard 2", ctx);
            } else if (gc.def.IsFaction(StarRealmsFaction.Trade_Federation)) {
                game.SetCombat(game.currentPlayer, game.currentPlayer.combat +  gc.def.tradeCost*2, ctx);
                game.SetAuthority(game.currentPlayer, game.currentPlayer.authority + gc.def.tradeCost*2, ctx);
            } else if (gc.def.IsFaction(StarRealmsFaction.Blob)) {
                game.SetCombat(game.currentPlayer, game.currentPlayer.combat + gc.def.tradeCost * 3, ctx);
            } else if (gc.def.IsFaction(StarRealmsFaction.Machine_Cult)) {
                game.ActionTaker.ShowMessage("Scrap Center Row", ctx);
                // Scraps every trade-row slot first, then reads the row again and gives twice the
                // highest cost found there as combat, credited to that card; a 5-cost card gives
                // 10.
                for (int i = 0; i < game.centerRow.Length; ++i)
                    game.ScrapCard(game.centerRow[i]);

                GameCard highestGc = null;
                for (int i = 0; i < game.centerRow.Length; ++i) {
                    GameCard card = game.centerRow[i];
                    if (highestGc == null || highestGc.def.tradeCost < card.def.tradeCost)
                        highestGc = card;
                }
                game.SetCombat(game.currentPlayer, game.currentPlayer.combat + highestGc.def.tradeCost*2, new GameContext(highestGc, "play"));
            }
        }

        // Same attack loop as the other setter, with no Viper or per-card combat added beforehand.
        while (true) {
            if (game.IsPlayerAttackable(game.NextPlayer)) {
                game.AttackCard(null);
                break;
            } else {
                GameCard tgt = game.GetAttackableCards(game.NextPlayer, game.currentPlayer.combat).OrderByDescending(c => c.def.health).FirstOrDefault();
                if (tgt != null)
                    game.AttackCard(tgt);
                else
                    break;
            }
        }

        game.EndTurn();
    }

    public override void EndTurn(GameState game) {
        if (game.currentPlayer.IsAi)
            return;

        base.EndTurn(game);
    }
}
