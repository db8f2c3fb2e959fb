/*
 * Adds value to the current player's trade through SetTrade and reports the gain, together with
 * the source card, to the tracker.
 */
using Qualenia.Xml;

    public class AddTradeAbility : CardAbility
    {
        [FromXmlAttribute]
        public int value;

        public AddTradeAbility()
            : base()
        {
        }

        public AddTradeAbility(int v)
            : base()
        {
            value = v;
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            ctx.game.SetTrade(ctx.game.CurrentPlayer, ctx.game.CurrentPlayer.trade + value, ctx);
            ctx.game.Tracker.TrackTradeGainedThisTurn(ctx.game, ctx.card, value);
        }
        public override string GetDescription()
        {
            // A negative value reads as a removal: -2 gives "Remove 2 Trade", and 3 gives "Add 3
            // Trade".
            return (this.value >= 0 ? "Add " + this.value : "Remove " + -this.value) + " Trade";
        }
    }
