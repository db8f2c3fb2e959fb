/*
 * Makes the current player discard Value cards, where Value must be set in XML. It does this by
 * queuing a SelfDiscardAbility effect instead of discarding at once.
 */
using Qualenia.Xml;

    public class DiscardCurrentPlayerAbility : CardAbility
    {
        [FromXmlAttribute(IsRequired = true)]
        public int Value;
        [FromXmlAttribute]
        public int lastCardsOnly = -1;
        public DiscardCurrentPlayerAbility()
            : base()
        {
        }

        public DiscardCurrentPlayerAbility(int v)
            : base()
        {
            Value = v;
        }

        public int value
        {
            get { return Value; }
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            GameState gs = ctx.game;
            gs.PushEffect(gs.currentPlayer, new AbilityEffect(new SelfDiscardAbility(Value, lastCardsOnly), null), true);
        }
        public override string GetDescription()
        {
            return "Discard " + Value + " Cards";
        }
    }
