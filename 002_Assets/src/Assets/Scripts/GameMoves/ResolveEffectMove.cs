/*
 * Resolves the current player's first pending ability effect with inputs that were turned into
 * records when the move was built.
 */
using System.Linq;

using Card = GameCard;

public class ResolveEffectMove : CardInputMove
{
    public ResolveEffectMove()
    {
    }

    public ResolveEffectMove(CardAbilityInputMap input)
    {
        GameCardId = -1;
        InputRecs = input.Serialize().ToList();
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        var card = GetCard(state);
        if (card != null)
            GameCardId = card.CardId;
        // Entry 0 is treated as the effect to resolve, so at least one pending effect must exist
        // when this runs.
        var ae = state.CurrentPlayer.abilityEffects[0];
        
        state.ResolveEffect(GetInputs(state, ae.Effect));
    }

    public override string GetDescription(IGameState state)
    {
        var ae = state.CurrentPlayer.abilityEffects[0];
        return string.Format("Resolving {0}", ae.Effect.GetDescription());
    }
}
