/*
 * Raises the current player's authority by a fixed amount through GameState.SetAuthority and
 * records the gain with the game tracker.
 */
using Qualenia.Xml;

    public class AddAuthorityAbility : CardAbility
    {
        [FromXmlAttribute]
        public int Value;
        public AddAuthorityAbility() : base()
        {
        }

        public AddAuthorityAbility(int v)
            : base()
        {
            Value = v;
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            GameState gs = ctx.game;
            gs.SetAuthority(gs.CurrentPlayer, gs.CurrentPlayer.authority + this.Value, ctx);

            ctx.game.Tracker.TrackAuthFromBase(ctx.card, Value);
            // TrackAuthFromBase runs in every game, but the per-turn authority counter only grows
            // in single-player games with a human player.
            if (ctx.game.IsSinglePlayerHuman)
            {
                ctx.game.Tracker.AuthorityGainedInThisTurn += Value;
            }
        }
        public override string GetDescription()
        {
            return "Add " + this.Value + " Authority";
        }
    }
