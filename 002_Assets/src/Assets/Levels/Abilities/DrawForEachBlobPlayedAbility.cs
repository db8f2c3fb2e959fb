    /// <summary>
    /// Draws one card for the owning card's player for each Blob-faction card that GameState counts
    /// as played this turn.
    /// </summary>
    public class DrawForEachBlobPlayedAbility : CardAbility
    {
        public DrawForEachBlobPlayedAbility()
            : base()
        {
        }

        public override void Process(GameContext ctx, CardAbilityInput[] inputs)
        {
            GameCard gc = ctx.card;
            // If no Blob cards were played, nothing is drawn, though the "Draw 0" message is still
            // shown.
            int value = gc.game.GetPlayedFactionCountThisTurn(StarRealmsFaction.Blob);
            gc.game.ActionTaker.ShowMessage("Draw " + value, ctx, GameMessageType.Normal);
            for (int i = 0; i < value; i++)
            {
                gc.game.DrawCard(gc.owner);
            }
        }
        public override string GetDescription()
        {
            return "Draw a card for every Blob card played this turn";
        }
    }
