/*
 * Makes the opponent, the player after the current one, discard Value cards by passing the count
 * to GameState.DiscardAtStart.
 */
using Qualenia.Xml;

    public class DiscardCardAbility : CardAbility
    {
        [FromXmlAttribute]
        public int Value;

        public DiscardCardAbility()
            : base()
        {
        }

        public DiscardCardAbility(int v)
            : base()
        {
            Value = v;
        }

        /// <summary>
        /// A lower-case alias that reads Value.
        /// </summary>
        public int value
        {
            get { return Value; }
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            GameState gs = ctx.game;
            gs.DiscardAtStart(gs.NextPlayer, Value, ctx);
        }
        public override string GetDescription()
        {
            return "Opponent Discards " + Value + " Cards";
        }
    }
