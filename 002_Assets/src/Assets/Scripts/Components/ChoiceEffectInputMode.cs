/*
 * Builds one button for each option of the current player's first queued ability effect, read as a
 * ChoiceAbility, and destroys those buttons again on deactivation. Clicking a button clears input,
 * wraps its option index in an input map for that ability and executes the result as a
 * ResolveEffectMove through the game controller.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChoiceEffectInputMode : QualeniaInputMode
{
    public GameObject layout;
    public PrefabManager buttonPrefab;

    public override void Deactivate()
    {
        base.Deactivate();
        // Unity's Destroy takes effect at the end of the frame, so childCount stays the same
        // during the loop and every index stays valid.
        for (int i = 0; i < layout.transform.childCount; i++)
        {
            Destroy(layout.transform.GetChild(i).gameObject);
        }
    }

    public override void Activate()
    {
        base.Activate();
        // Only the first entry of abilityEffects is read.
        var choiceab = AppUi.Instance.game.currentPlayer.abilityEffects.First().Effect as ChoiceAbility;
        for (int i = 0; i < choiceab.Choices.Length; i++)
        {
            var ch = choiceab.Choices[i];            
            var button = buttonPrefab.InstantiateNew();
            button.GetComponentInChildren<TextSetter>().text = ch.Title;
            int selidx = i; // copy of the loop index, so each listener keeps its own choice
            button.GetComponent<Button>().onClick.AddListener(delegate
            {               
                AppUi.Instance.NullInput();
                var inp = CardAbilityInputMap.Empty.AddInput(
                    choiceab,
                    new CardAbilityInput(selidx)
                );
                var move = new ResolveEffectMove(inp);
                AppUi.Instance.gameController.ExecuteMove(move);
            });
        }
    }
}
