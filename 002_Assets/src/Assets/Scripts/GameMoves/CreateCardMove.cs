/*
 * Debug move that creates a named card at a location, in that player's pile or in the main deck
 * when the player id is negative. Outside console-enabled or dev builds it creates nothing.
 */
using Card = GameCard;

public class CreateCardMove : GameMove
{

    public string CardName;
    public int PlayerId;
    public CardLoc Location;

    public CreateCardMove()
    {

    }

    public CreateCardMove(string name, int playerId, CardLoc location)
    {
        CardName = name;
        PlayerId = playerId;
        Location = location;
    }

    public override void Execute(IGameState state)
    {
        base.Execute(state);
        // This check comes after base.Execute, so BonusTime is still recorded when the card is
        // skipped, and the move stays harmless if replayed in a normal build.
        if(!PlatformSpecificObject.IsConsoleEnabled 
           && !PlatformSpecificObject.IsDevBuild)
            return;
        
        var gameState = state as GameState;
        gameState.ActionTaker.ShowMessage("Creating " + CardName,null);
        if (PlayerId < 0)
        {
            gameState.CreateCardIntoGame(CardName, null, gameState.mainDeck, Location);
        }
        else
        {
            var player = gameState.GetPlayer(PlayerId);
            gameState.CreateCardIntoGame(CardName, gameState.GetPlayer(PlayerId), player.GetCards(Location), Location);    
        }
    }

    public override string GetDescription(IGameState state)
    {
        return "Creating " + CardName;
    }
}
