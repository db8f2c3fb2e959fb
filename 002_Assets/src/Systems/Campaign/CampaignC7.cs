/*
 * Campaign setters for a boss that gets an extra base definition and whose authority can only drop
 * straight to zero, plus missions that cut faction card costs by 1, floored at 1.
 */
using System;

public class CampaignC7Boss : CampaignSetter {
    public override void SetupCardDefs() {
        base.SetupCardDefs();

        // Registers a Blob outpost definition that gives 1 combat on its action, can be destroyed
        // only by damage and is scrapped when destroyed.
        GameCardDef def = new GameCardDef("Plasma Conduit", CardType.Base, StarRealmsFaction.Blob.ToString(), 0, 20);
        def.Abilities = new CardAbilityHolder[] { new CardAbilityHolder(CardAbilityTrigger.Action, new AddCombatAbility(1)) };
        def.isOutpost = true;
        def.damageDestroyOnly = true;
        def.scrapOnDestroy = true;
        CardDefs.Instance.cardDefs.Add(def.name, def);
    }

    public override bool IsChangeApplicable(GamePlayer p, PlayerVar pv, ref int newValue) {
        // Refuses every AI authority change to a positive value, so the AI's authority moves only
        // when a change would take it to zero or below.
        if (p.IsAi && pv == PlayerVar.Authority && newValue > 0)
            return false;
        return true;
    }
}

public class CampaignC7M1: CampaignSetter {

    public override void SetupCardDefs() {
        base.SetupCardDefs();
        foreach (GameCardDef def in CardDefs.Instance.cardDefs.Values) {
            if (def.IsFaction(StarRealmsFaction.Blob))
                def.tradeCost = Math.Max(1, def.tradeCost - 1);
        }
    }
}

public class CampaignC7M6: CampaignSetter {

    public override void SetupCardDefs() {
        base.SetupCardDefs();
        foreach (GameCardDef def in CardDefs.Instance.cardDefs.Values) {
            if (def.IsFaction(StarRealmsFaction.Machine_Cult) || def.IsFaction(StarRealmsFaction.Blob))
                def.tradeCost = Math.Max(1, def.tradeCost - 1);
        }
    }
}
