/*
 * Adds a fixed amount to the current player's combat through GameState.SetCombat and adds the same
 * amount to the tracker's per-turn combat total.
 */
using Qualenia.Xml;

    public class AddCombatAbility : CardAbility
    {
        [FromXmlAttribute]
        public int value;

        public AddCombatAbility()
            : base()
        {
        }

        public AddCombatAbility(int v)
            : base()
        {
            value = v;
        }

        /// <summary>
        /// Gives read-only access to the XML-loaded value field.
        /// </summary>
        public int Value
        {
            get { return this.value; }
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            GameState gs = ctx.game;
            gs.SetCombat(gs.CurrentPlayer, gs.CurrentPlayer.combat + value, ctx);
            ctx.game.Tracker.CombatGainedInThisTurn += value;
        }

        public override string GetDescription()
        {
            return "Add " + value + " Combat";
        }
    }
