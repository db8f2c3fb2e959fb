/*
 * A recorded move that activates one ability of a card, found by the holder id stored with the
 * move. The constructor keeps the card id and the serialized input list. GetDescription and
 * Execute each rebuild the input map from that list against the holder's effect. Execute runs the
 * base move and reveals the card when the trigger is a mission, then hands card, holder and inputs
 * to the state.
 */
using System.Linq;
using UnityEngine;

public class UseAbilityMove : CardInputMove
{
    public UseAbilityMove()
    {
    }

    public UseAbilityMove(GameCard gc, CardAbilityInputMap input, int holderId)
    {
        GameCardId = gc.CardId;
        InputRecs = input.Serialize().ToList();
        AbilityHolderId = holderId;
    }

    public int AbilityHolderId;
    public string AbilityName = string.Empty;

    public override string GetDescription(IGameState state)
    {
        GameCard card = GetCard(state);
        // First throws InvalidOperationException when no ability on the card carries the stored
        // holder id, and GetHolder and Execute do the same.
        var holder = card.Abilities.First(h => h.CardAbilityHolderId == AbilityHolderId);
        var inputMap = GetInputs(state, holder.effect);
        if (holder.effect is ChoiceAbility)
        {
            var effect = holder.effect;
            // For a choice ability, the first input's SelectedIndex picks which choice's
            // description is shown, e.g. index 1 describes the second choice.
            int choice = inputMap.GetInput(effect, state)[0].SelectedIndex;
            var chAbility = (ChoiceAbility) effect;
            return "Chose " + chAbility.Choices[choice].Ability.GetDescription();
        }
        if (holder.trigger == CardAbilityTrigger.Scrap)
            return "Scrapping " + card.def.DisplayName;
        return "Activating " + card.def.DisplayName;
    }

    public CardAbilityHolder GetHolder(IGameState state)
    {
        GameCard card = GetCard(state);
        var holder = card.Abilities.First(h => h.CardAbilityHolderId == AbilityHolderId);
        return holder;
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        GameCard card = GetCard(state);

        var holder = card.Abilities.First(h => h.CardAbilityHolderId == AbilityHolderId);

        var inputMap = GetInputs(state, holder.effect);


        if (holder.trigger == CardAbilityTrigger.Mission)
        {
            (state as GameState).ActionTaker.RevealMission(card, true);
        }

        state.UseAbilityHolder(card, holder, inputMap);
    }
}
