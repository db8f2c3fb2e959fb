/*
 * Links state and view. Each move is logged, applied to the state, and followed by replaying the
 * view actions the state queued, after which the state decides the next input mode. StartGame does
 * the same without a move, after refreshing card materials and table overrides. Setup must run
 * first, since every method uses State and View.
 */
using System.Linq;
using Qualenia.Object;
using com.belvaro;
using UnityEngine;
using QualeniaLogger = com.belvaro.QualeniaLogger;
using qualenia;

public class BaseGameController : MonoBehaviour, IGameController
{
    private readonly QualeniaLog _log = QualeniaLogger.GetLog("GameController");

    // This is not private because it is accessed by save/load logic
    public GameState State;

    // Ditto
    public IAppUi View;




    public virtual void Setup(GameState gameState, IAppUi view)
    {
        State = gameState;
        View = view;
    }

    public void StartGame()
    {
        State.UpdateCardMaterials();
        State.UpdateOnTableOverrides();
        ExecuteActions();
        HandleInputMode();
    }

    public virtual void ExecuteMove(GameMove move)
    {
        _log.Log("Executing {0} move: {1}", move.GetType().ToString(), move.ToPrettyJson());
        GameLogScript.LogMove(move, State);
        move.Execute(State);
        ExecuteActions();
        HandleInputMode();
    }

    private void ExecuteActions()
    {
        var actions = State.RetrieveViewActions();
        _log.Log("Executing ViewActions: " + ObjectExtensions.ToPrettyJson(actions.Select(c => c.Description) ));
        
        foreach (ViewAction action in actions)
        {
            GameLogScript.LogViewAction(action);
            action.TakeAction(View);
        }
    }

    /// <summary>
    /// Any other input state, such as AI input, blocks input here. Subclasses override this to act
    /// on such states.
    /// </summary>
    public virtual void HandleInputMode()
    {

        switch (State.OnInput())
        {
            case GameInputState.PlayerInput:
                View.StandardInput();
                break;

            case GameInputState.PlayerResolveEffect:
                View.ResolveEffects();
                break;

            case GameInputState.GameEnded:
                break;

            default:
                View.NullInput();
                break;
        }
    }

    public GameInputState OnInput()
    {
        return State.OnInput();
    }
}
