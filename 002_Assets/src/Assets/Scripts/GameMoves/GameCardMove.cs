/*
 * Bases for moves aimed at one card by id; the input variant stores ability inputs as a record
 * list and rebuilds them into a map.
 */
using System.Collections.Generic;

using Card = GameCard;

public abstract class GameCardMove : GameMove
{
    public int GameCardId;

    protected GameCardMove()
    {

    }

    public Card GetCard(IGameState state)
    {
        // Any id of zero or below, including -1, gives null with no lookup.
        return GameCardId <= 0 ? null : state.FindCard(GameCardId);
    }
}

public abstract class CardInputMove : GameCardMove
{
    //needs to be a list to persist to json file
    public List<CardAbilityInputRec> InputRecs;

    protected CardInputMove()
    {
    }

    public CardAbilityInputMap GetInputs(IGameState state, CardAbility ab)
    {
        return CardAbilityInputMap.Deserialize(InputRecs);
    }

    protected override int GetExtraTime(IGameState state)
    {
        // Three records give 3; none or a null list give 1.
        return InputRecs == null || InputRecs.Count == 0 ? 1 : InputRecs.Count;
    }
}
