/*
 * Campaign setters for one chapter. They include a hard boss that ignores every human hit short of
 * a lethal one, a mission with fixed trade per turn and event cards seeded into the trade deck,
 * faction cost cuts, an end-of-turn hand size tied to authority, and fixed AI combat and trade at
 * turn start.
 */
using System;
using System.Collections.Generic;
using com.belvaro;

public class CampaignC6BossHard : CampaignSetter {
    /// <summary>
    /// The AI's combat always applies, but the human's counts only when it reaches the opponent's
    /// authority: 8 damage against 10 authority is ignored, while 10 applies.
    /// </summary>
    public override bool IsCombatApplicable(GameState gs, int damage) {
        if (gs.currentPlayer.IsAi)
            return true;
        return damage >= gs.NextPlayer.authority;
    }

    public override bool IsChangeApplicable(GamePlayer p, PlayerVar pv, ref int newValue) {
        // For the AI's authority, gains and drops to 0 or below go through, but any drop that
        // leaves it positive is refused. From 20, the values 25 and 0 apply and 15 does not.
        if (p.IsAi && pv == PlayerVar.Authority) {
            if (newValue <= 0 || newValue > p.authority)
                return true;
            return false;
        }

        return true;
    }
}

public class CampaignC6M1: CampaignSetter {
    public override void StartTurn(GameState game) {
        // Replaces the base turn start: trade is set to 2, not added to.
        game.SetTrade(game.currentPlayer, 2);
    }

    public override void OnGameCreated(GameState game) {
        game.currentPlayer.trade = 2;
    }

    public override void CreateTradeDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp, StarRealmsFaction[] excludeFactions) {
        // The exclusion list is ignored, so both overloads build the same deck.
        CreateTradeDeck(owner, deck, exp);
    }

    public override void CreateTradeDeck(GameState owner, List<GameCard> deck, SelectedExpansions exp) {
        CardDefs.Instance.CreateStartDeck(owner, deck, new SelectedExpansions(), new StarRealmsFaction[0]);
        CardUtils.Shuffle(deck, owner.Random);

        string[] arr = new string[] { "Comet", "Trade Mission", "Warp Jump", "Black Hole", "Bombardment", "Galactic Summit", "Quasar", "Supernova" };
        for (int i = 0; ; ++i) {
            // Events go 6i+4 places from the end of the growing list (4, 10, 16, ...). With 20
            // cards they land at indexes 16, 11 and 6, then n=22 is past Count-5=18 and the loop
            // ends.
            int n = i * 5 + i + 4;
            if (n >= deck.Count - 5)
                break;
            // Names cycle through the eight in order and wrap around.
            string name = arr[i % arr.Length];
            GameCard gc = owner.CreateCard(null, -1, null, name, CardLoc.MainDeck);
            deck.Insert(deck.Count - n, gc);
            QualeniaLogger.Log("Insert "+n+" n="+name);
        }
    }
}
public class CampaignC6M1Hard : CampaignC6M1 {
    public override void StartTurn(GameState game) {
        // The AI gets 2 trade each turn and the human only 1.
        int trade = game.currentPlayer.IsAi ? 2 : 1;
        game.SetTrade(game.currentPlayer, trade);
    }

    public override void OnGameCreated(GameState game) {
        game.currentPlayer.trade = 1;
    }
}

public class CampaignC6M2: CampaignSetter {
    public override void SetupCardDefs() {
        base.SetupCardDefs();
        foreach (GameCardDef def in CardDefs.Instance.cardDefs.Values) {
            // Cuts the cost of every card of either faction, any type, by 1, floored at 1.
            if (def.IsFaction(StarRealmsFaction.Trade_Federation) || def.IsFaction(StarRealmsFaction.Star_Empire))
                def.tradeCost = Math.Max(1, def.tradeCost - 1);
        }
    }
}

public class CampaignC6M3: CampaignSetter {
    public override void SetupCardDefs() {
        base.SetupCardDefs();

        foreach (GameCardDef def in CardDefs.Instance.cardDefs.Values) {
            // A 2-cost Trade Federation ship drops to 1, and so does a 3-cost one.
            if (def.IsFaction(StarRealmsFaction.Trade_Federation) && def.cardType == CardType.Ship)
                def.tradeCost = Math.Max(1, def.tradeCost - 2);
        }
    }
}

public class CampaignC6M4: CampaignSetter {
    public override void EndTurn(GameState game) {
        // Replaces the base end-of-turn. After the cleanup discard the player draws 5, plus 1 at
        // 40 authority or less and 1 more at 20 or less, so 30 authority draws 6 and 15 draws 7.
        game.DiscardPlayerCards(game.currentPlayer, 0, CardMovedReason.Cleanup);
        int cards = 5;
        if (game.currentPlayer.authority <= 40)
            cards += 1;
        if (game.currentPlayer.authority <= 20)
            cards += 1;
        game.DrawCards(game.currentPlayer,cards);
    }
}


public class CampaignC6M6: CampaignSetter {
    public override void StartTurn(GameState game) {
        // Only the AI's turn start changes: combat and trade are set to fixed values, and the base
        // hook is never called.
        if (game.currentPlayer.IsAi) {
            game.SetCombat(game.currentPlayer, 2);
            game.SetTrade(game.currentPlayer, 1);
        }
    }
}

public class CampaignC6M6Hard : CampaignSetter {
    public override void StartTurn(GameState game) {
        if (game.currentPlayer.IsAi) {
            game.SetCombat(game.currentPlayer, 3);
            game.SetTrade(game.currentPlayer, 2);
        }
    }
}
