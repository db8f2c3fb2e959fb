/*
 * Draws value cards for the current player one at a time and adds the count to the tracker's
 * per-turn drawn total.
 */
using Qualenia.Xml;

    public class DrawCardAbility : CardAbility
    {
        [FromXmlAttribute]
        public int value;

        public DrawCardAbility()
            : base()
        {
        }

        public DrawCardAbility(int v)
            : base()
        {
            value = v;
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            // When value is positive, ncards equals value after the loop. A zero or negative value
            // draws nothing and adds 0.
            int ncards = 0;
            GameState gs = ctx.game;
            gs.ActionTaker.ShowMessage("Draw " + value, ctx, GameMessageType.Normal);
            for (int i = 0; i < value; i++)
            {
                gs.DrawCard(gs.currentPlayer);
                ncards++;
            }
            gs.Tracker.AddDrawnCardsThisTurn += ncards;
        }

        public override string GetDescription()
        {
            return "Draw " + value + " Cards";
        }
    }
