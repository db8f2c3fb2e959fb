/*
 * Runs the game for players controlled by an AI. Setup loads an XML behaviour script chosen by the
 * first player that has an AI type. When the state asks for AI input, HandleInputMode starts a
 * coroutine that waits for animations and then computes one move on a background worker.
 * ExecuteMove calls HandleInputMode again after each move, so AI moves follow one another until
 * the state asks for other input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using starrealms.ai;
using UnityEngine;
using QualeniaLogger = com.belvaro.QualeniaLogger;
using qualenia;

public class AiGameController : SaveGameController
{
    private ScriptedAi2 mAi;

    /// <summary>
    /// When no player has an AI type, this logs an error and falls back to the hard script.
    /// </summary>
    private string GetAiType() {
        var p = State.players.FirstOrDefault(player => player.aiType != null);
        if (p != null) {
            return p.aiType;
        }
        Debug.LogError("GetAiType() returned null");
        return "hard";
    }

    public override void Setup(GameState gameState, IAppUi view)
    {
        base.Setup(gameState, view);

        mAi = new ScriptedAi2();

        var name = $"ai/{GetAiType()}_ai";
        var xmlBehavior = Resources.Load(name) as TextAsset;
        if (xmlBehavior == null) {
            throw new NullReferenceException("Unable to load " + name);
        }
        mAi.LoadFromXml(xmlBehavior.text);
    }

    private IEnumerator StepAi() {
        View.NullInput();

        while (View.IsAnimating) {
            yield return null;
        }

        AiRunContext ctx = new AiRunContext(mAi, State.CurrentPlayer, State, null);

        // A null result becomes an end-turn move. An exception is logged and replaced by the AI's
        // default move, so a move is still executed.
        this.BackgroundInvoke(() => mAi.RunOnce(ctx), (GameMove r) => {
                var executeMove = r ?? new EndTurnMove();
                ExecuteMove(executeMove);
            },
            (Exception ex) => {
                QualeniaLogger.LogException(ex);
                SrTelemetry.Instance.SaveException(ex, "AiGameController.StepAi");
                var executeMove = mAi.GetDefaultMove(ctx);
                ExecuteMove(executeMove);                
            });
    }

    public override void HandleInputMode()
    {
        switch (State.OnInput())
        {
            case GameInputState.AiInput:
                StartCoroutine(StepAi());
                break;

            case GameInputState.PlayerInput:
                View.StandardInput();
                break;

            case GameInputState.PlayerResolveEffect:
                View.ResolveEffects();
                break;

            case GameInputState.GameEnded:
                break;
        }
    }
}
