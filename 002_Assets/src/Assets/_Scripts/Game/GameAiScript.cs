/*
 * Computes one AI move as a coroutine: it loads and caches an XML script picked by the current
 * player's AI type, runs it once off the main thread, and stores the outcome in moveResult.
 */
using System;
using System.Collections;
using starrealms.ai;
using UnityEngine;
using qualenia;
using qualenia.Functional;

public class GameAiScript : MonoBehaviour {
    private ScriptedAi2 ai;

    public Option<GameMove> moveResult;

    public IEnumerator StepAi(IGameState gameState, IGameController controller) {
        // The script loads only once per component, so later calls reuse it even if the current
        // player's AI type has changed.
        if (this.ai == null) {
            this.ai = new ScriptedAi2();
            // For example, an aiType of "Hard" loads the resource "ai/hard_ai".
            String name = String.Format("ai/{0}_ai", gameState.CurrentPlayer.aiType.ToLower());
            TextAsset aiLogic = Resources.Load(name) as TextAsset;
            if (aiLogic == null) {
                throw new NullReferenceException("Unable to load " + name);
            }
            this.ai.LoadFromXml(aiLogic.text);
        }
        var ctx = new AiRunContext(
            script: this.ai,
            ai: gameState.CurrentPlayer,
            state: gameState,
            random: null
        );
        var bf = new BackgroundFunc<Option<GameMove>>();
        yield return StartCoroutine(bf.InvokeCoroutine(() =>
            Option.Return(ai.RunOnce(ctx))
        ));

        // Read moveResult only after this coroutine completes. A failed run is logged, reported
        // and stored as None instead of throwing.
        moveResult = bf.Result.Match(
            v => v,
            ex => {
              Debug.LogException(ex);
              WwwJsonSaver.SaveTraceOnServer(
                  ex.Message,
                  ex.StackTrace,
                  "GameAiScript.StepAi"
              );
              return Option<GameMove>.None;
            }
        );
    }
}
