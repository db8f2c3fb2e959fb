/*
 * Turns any action on the game state into a GameMove: Execute just invokes it, and every
 * description reads as a console command.
 */
using System;

public class DelegateGameMove : GameMove
{
    private Action<IGameState> mDelegate;
    public DelegateGameMove(Action<IGameState> dlg)
    {
        mDelegate = dlg;
    }

    public override void Execute(IGameState state)
    {
        mDelegate(state);
    }

    public override string GetDescription(IGameState state)
    {
        return "Console command executed.";
    }
}
