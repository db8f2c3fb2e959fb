/*
 * Creates a named card for the current player and can give it an extra faction. It plays the card
 * right away when it lands as a base or in the played area.
 */
using Qualenia.Xml;

    public class CreateCardAbility : CardAbility
    {
        [FromXmlAttribute]
        public string CardName;
        [FromXmlAttribute]
        public CardLoc forceDestination = CardLoc.Base;
        [FromXmlAttribute]
        public StarRealmsFaction addFaction = StarRealmsFaction.Unaligned;
        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            // The card goes into the player's mPermanents list at forceDestination, which defaults
            // to Base.
            GameCard c = ctx.game.CreateCardIntoGame(CardName, ctx.game.CurrentPlayer, ctx.game.CurrentPlayer.mPermanents, forceDestination);
            if (addFaction != StarRealmsFaction.Unaligned)
            {
                ctx.game.ActionTaker.ShowMessage(c.def.name + " is now " + addFaction.ToString(), ctx, GameMessageType.Normal);
                c.AddTempFaction(addFaction, true);
            }
            // Other destinations leave the card unplayed. For Base or Played, ProcessPlayCard runs
            // with an empty input map so that the card's on-play abilities take effect.
            if (forceDestination == CardLoc.Base || forceDestination == CardLoc.Played)
            {
                ctx.game.ProcessPlayCard(c, CardAbilityInputMap.Empty, true);
            }
        }

        public override string GetDescription()
        {
            if (addFaction != StarRealmsFaction.Unaligned)
            {
                return "Create " + addFaction + " " + CardName;
            }
            else
            {
                return "Create " + CardName;
            }
        }
    }
