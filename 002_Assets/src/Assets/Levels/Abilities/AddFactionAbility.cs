/*
 * Gives the card that owns this ability an extra faction. An on-screen message announces the
 * change before AddTempFaction applies it.
 */
using Qualenia.Xml;

    public class AddFactionAbility : CardAbility
    {
        [FromXmlAttribute(IsRequired = true)]
        public StarRealmsFaction faction;

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            GameCard gc = ctx.card;
            gc.game.ActionTaker.ShowMessage(gc.def.name + " is now " + faction.ToString(), ctx, GameMessageType.Normal);
            gc.AddTempFaction(faction, true);
        }
    }
