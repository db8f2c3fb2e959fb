/*
 * Debug move that shows a message and then makes one player draw a card; like card creation, it
 * acts only in console-enabled or dev builds.
 */
using Card = GameCard;

public class DrawCardMove : GameMove
{

    public int PlayerId;
    public CardLoc Location;

    public DrawCardMove()
    {

    }

    public DrawCardMove(int playerId, CardLoc location)
    {
        PlayerId = playerId;
        Location = location;
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        if (!PlatformSpecificObject.IsConsoleEnabled
			&& !PlatformSpecificObject.IsDevBuild)
			return;

        var gameState = state as GameState;
        gameState.ActionTaker.ShowMessage(gameState.GetPlayer(PlayerId).name + " draw card", null);
		gameState.DrawCard(gameState.GetPlayer(PlayerId));
    }

    public override string GetDescription(IGameState state)
    {
        // The description casts to GameState as well, so both methods expect that concrete state
        // type.
        var gameState = state as GameState;
        return gameState.GetPlayer(PlayerId).name + " draw card command";
    }
}
