/*
 * After base setup, grows every base card definition's Abilities array by one and appends an
 * Action-triggered +1 combat ability.
 */
using System;

public class CWChapter2Mission4CampaignSetter : CampaignSetter
{
	public override void SetupCardDefs()
	{
		base.SetupCardDefs();
		foreach (var cd in CardDefs.Instance.cardDefs.Values)
		{
			if (cd.IsBase)
			{
				Array.Resize(ref cd.Abilities, cd.Abilities.Length + 1);
				cd.Abilities[cd.Abilities.Length - 1] = new CardAbilityHolder(CardAbilityTrigger.Action, new AddCombatAbility(1));
			}
		}
	}
}
