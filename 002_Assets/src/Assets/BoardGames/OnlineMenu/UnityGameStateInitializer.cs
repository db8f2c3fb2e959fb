using System.Collections.Generic;

// Starts a game the lobby picks: an online game's moves are loaded from the server, then the board
// plays them back and goes on from there. A raid (league) game says so in the server's own record.
public static class UnityGameStateInitializer
{
    public static void StartOnlineGame(MenuGameItem onlineGameItem, WwwCall gameMovesCall, bool replayAll = false, bool isRaid = false)
    {
        var runGet = new Dictionary<string, string> {
            { "GameId", onlineGameItem.GameId.ToString() },
        };
        var run = new WwwRun(gameMovesCall.Generate(runGet));

        PerformNetworkScript.Init("Load Game", "Loading Game...", run, gameMovesCall,
            (script, jdataencrypted) => OnlineMainScriptUI.performStartGame(onlineGameItem.GameId, replayAll, jdataencrypted, null),
            errorMessageOnly: true);

        gameMovesCall.GetComponentInParent<NavManagerBridge>().navManager.PushScreen("PerformNetworkScreen");
    }
}
