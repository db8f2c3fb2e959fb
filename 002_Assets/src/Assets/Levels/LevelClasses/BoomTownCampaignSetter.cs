/*
 * Redefines three unaligned ships after the base card setup runs: Scout adds 2 trade on play,
 * Viper adds 2 combat on play, and Explorer adds 3 trade on play and 3 combat when scrapped.
 */
namespace Veltalio.StarRealms.Levels
{
    public class BoomTownCampaignSetter : CampaignSetter
    {
        public override void SetupCardDefs()
        {
            // Runs first so the writes below come after the base definitions and are the last ones
            // stored under these three names.
            base.SetupCardDefs();
            GameCardDef def = new GameCardDef("Scout", CardType.Ship, StarRealmsFaction.Unaligned, 0, 0);
            def.Abilities = new CardAbilityHolder[]
                {
                    new CardAbilityHolder(CardAbilityTrigger.Play, new AddTradeAbility(2))
                };
            // Each definition is keyed by its own name, so reusing the def variable for the next
            // card leaves this entry in place.
            CardDefs.Instance.cardDefs[def.name] = def;

            def = new GameCardDef("Viper", CardType.Ship, StarRealmsFaction.Unaligned, 0, 0);
            def.Abilities = new CardAbilityHolder[]
                {
                    new CardAbilityHolder(CardAbilityTrigger.Play, new AddCombatAbility(2))
                };
            CardDefs.Instance.cardDefs[def.name] = def;

            def = new GameCardDef("Explorer", CardType.Ship, StarRealmsFaction.Unaligned, 2, 0);
            def.Abilities = new CardAbilityHolder[]
            {
                new CardAbilityHolder(CardAbilityTrigger.Play, new AddTradeAbility(3)),
                new CardAbilityHolder(CardAbilityTrigger.Scrap, new AddCombatAbility(3))
            };
            CardDefs.Instance.cardDefs[def.name] = def;
        }
    }
}
