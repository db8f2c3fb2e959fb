/*
 * Acquires cards from the explorer row for free and sends each one to a chosen destination. Both
 * settings come from XML attributes, and by default one card goes to the discard pile.
 */
using System;
using Qualenia.Xml;

    public class AcquireExplorerAbility : CardAbility
    {
        [FromXmlAttribute]
        public int value = 1;
        [FromXmlAttribute]
        public CardLoc forceDestination = CardLoc.Discard;

        public override string GetDescription()
        {
            return string.Format("Acquire {0} {1} to {2}", value, value == 1 ? "Explorer" : "Explorers", forceDestination.ToString().ToLower());
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            GameState game = ctx.game;
            for (int i = 0; i < value; i++)
            {
                // Every pass takes index 0 and passes 0 as the cost, so a value of 2 makes two
                // free acquisitions from the row's first slot.
                game.AcquireCard(game.explorerRow[0], 0, forceDestination);
            }
        }
    }
