/*
 * Records an attack on a card chosen by id, or on the opposing player directly when the id is -1,
 * and replays it against the game state.
 */
using Card = GameCard;

public class AttackCardMove : GameCardMove
{

    public AttackCardMove()
    {

    }

    public AttackCardMove(Card gc)
    {
        GameCardId = gc == null ? -1 : gc.CardId;
    }

    public override string GetDescription(IGameState state)
    {
        var a = state.CurrentPlayer.combat;
        // An id of -1 is a direct hit, so the text previews authority minus combat (20 - 5 gives
        // "New Authority:15"), or "?" when the opponent is stealthed.
        return GameCardId == -1
            ? string.Format("Attacked {0} for {1} (New Authority:{2})", state.NextPlayer.name, a,
                state.NextPlayer.stealth ? "?" : (state.NextPlayer.authority - a).ToString())
            : string.Format("Attacked {0}", GetCard(state).def.DisplayName);
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        state.AttackCard(GetCard(state));

    }
}
