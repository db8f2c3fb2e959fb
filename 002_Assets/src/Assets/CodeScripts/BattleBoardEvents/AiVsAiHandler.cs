/*
 * Runs an AI-against-AI match. The constructor builds a two-player GameState with a random seed.
 * StartGame wires the scene's AiGameController to that state and starts game events before the
 * controller. EndGame waits two seconds, calls AppUi.StartAiVsAi with the first AI's type and the
 * expansions, then reloads the board scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.belvaro;


public class AiVsAiHandler : BattleBoardEventHandler
{
    GameState mGame;
    InitGamePlayerInfo[] mStart;
    SelectedExpansions mExp;
    public AiVsAiHandler(InitGamePlayerInfo ai1, InitGamePlayerInfo ai2, SelectedExpansions exp)
    {
        mStart = new InitGamePlayerInfo[2] {ai1, ai2};
        mExp = exp;
        mGame = new GameState();
        GameStateInitializer.StartGame(mGame, GameMode.AiVsAi, mStart, mExp, QualeniaRandom.GenerateRandomSeed());
    }

    public override void StartGame(AppUi ui)
    {
        base.StartGame(ui);
        ui.SetupGame(mGame, mGame.players[0], UnityEngine.Random.Range(int.MinValue, int.MaxValue));
        ui.gameController = ui.GetComponent<AiGameController>();
        ui.gameController.Setup(mGame, ui);
        ui.ResetUi(true);
        mGame.StartGameEvents();
        ui.gameController.StartGame();
    }

    public override void EndGame(AppUi ui, GamePlayer winner, EndGameReason reason)
    {
        // Replaces the base won/lost screen. The coroutine runs on ui because this handler is not
        // a MonoBehaviour.
        ui.StartCoroutine(RestartCoroutine());
    }

    IEnumerator RestartCoroutine()
    {
        yield return new WaitForSeconds(2.0f);
        AppUi.StartAiVsAi(mStart[0].aiType, mExp);
        SceneManager.LoadScene("gameboard2");
    }
}
