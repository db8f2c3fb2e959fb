/*
 * Game controller for online play that hands local moves to OnLocalPlayerMove instead of applying
 * them. ExecuteMoveLocally applies a move through the base controller. While another player is
 * current, input goes to networkWaitMode.
 */
using System;
using com.belvaro.rtnetwork;
using UnityEngine.Networking;

class NetworkGameController : BaseGameController
{
    public Action<GameMove> OnLocalPlayerMove;
    public GamePlayer localPlayer;
    public QualeniaInputMode networkWaitMode;

    public override void ExecuteMove(GameMove move)
    {        
        // The move is not applied here; OnLocalPlayerMove must be assigned before any move is
        // executed.
        OnLocalPlayerMove(move);
    }

    public void ExecuteMoveLocally(GameMove move)
    {
        base.ExecuteMove(move);
    }

	public override void HandleInputMode()
	{
		// Turn ownership is decided by comparing player names, so names must differ between
		// players.
		if (localPlayer.name != State.CurrentPlayer.name)
		{
			AppUi.Instance.SetInputHandler(networkWaitMode);
		}
		else
		{
			base.HandleInputMode();
		}
	}
}
