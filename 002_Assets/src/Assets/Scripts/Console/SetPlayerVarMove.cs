/*
 * A console move that sets one player's trade, combat or authority to a fixed value. Execute runs
 * the base move first, then stops unless the console is enabled or the build is a development
 * build. DiscardAtStart is accepted but changes nothing, and any other variable throws.
 */
using System;

public class SetPlayerVarMove : GameMove
{
    public SetPlayerVarMove()
    {
    }

    public SetPlayerVarMove(int playerId, PlayerVar var, int value)
    {
        PlayerId = playerId;
        Var = var;
        Value = value;
    }

    public int PlayerId;
    public PlayerVar Var;
    public int Value;

    public override string GetDescription(IGameState state)
    {
        // The player is looked up by the stored id, so that player must exist in the given state.
        return string.Format("Setting {0} {1} for {2}", Value, Var, state.GetPlayer(PlayerId).name);
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        if (!PlatformSpecificObject.IsConsoleEnabled && !PlatformSpecificObject.IsDevBuild)
            return;
        var gs = state as GameState;
        switch (Var)
        {
        case PlayerVar.Trade:
            gs.SetTrade(gs.GetPlayer(PlayerId), Value, null);
            break;
        case PlayerVar.Combat:
            gs.SetCombat(gs.GetPlayer(PlayerId), Value, null);
            break;
        case PlayerVar.Authority:
            gs.SetAuthority(gs.GetPlayer(PlayerId), Value, null);
            break;
        case PlayerVar.DiscardAtStart: break;
        default:
            throw new ArgumentOutOfRangeException();
        }
    }
}
