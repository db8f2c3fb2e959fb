/*
 * Runs the tutorial as a scripted AI game driven by a queue of TutorialScript items.
 * ExecuteNextScript pops one item and plays its narration. A message item shows a message box, a
 * highlight item turns on a named highlight and moves on, and an input item limits input to one
 * card with a popup. An empty queue returns to the main menu. HandleInputMode advances the script
 * each time the game is back in default input and swaps effect resolution for a scripted target
 * choice. A DragToPlayOverride item also takes the next item to store a message, target and audio.
 * PlayCardTargetOverride later uses these to play the dragged card against that fixed target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TutorialInputMode : QualeniaInputMode
{
    public GameCard allowedCard;
    public string inputType;
    public MessageBoxInputPopup popup;

    public override string EvaluateState(GameObject o)
    {
        // The object needs a CardScript.
        var cs = o.GetComponent<CardScript>();
        if (cs.card == allowedCard)
        {
            return inputType;
        }

        return "NotViewable";
    }
}

public class TutorialGameController : AiGameController
{
	public TutorialScript tutorialScript;
    public TutorialInputMode inputMode;
    public MessageBoxInputMode msgBoxInput;
    public GameObject zoomCanvas;
    public RawImage zoomImage;
    public Transform zoomCardTransform;
    public GameObject[] highlights;
    public AudioSource narrationAudioSource;

    public SelectCardPreInputMode selectInputMode;


    public void Start()
    {
        DisableHighlights();
        zoomCanvas.SetActive(false);
    }

    void DisableHighlights()
    {
        foreach (var go in highlights)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Only the first highlight with the matching name is enabled; an unknown name throws and stops
    /// the script.
    /// </summary>
    void EnableHighlight(string target)
    {
        foreach (var go in highlights)
        {
            if (go.name == target)
            {
                go.SetActive(true);
                return;
            }
        }

        throw new UnityEngine.UnityException("Unable to find highlight " + target);
    }


    GameCard FindCard(InputTutorialScriptItem item)
    {
        // Null means the item names no card.
        if (string.IsNullOrEmpty(item.card))
        {
            return null;
        }
        GamePlayer player = item.isEnemyCard ? AppUi.Instance.RemotePlayer : AppUi.Instance.LocalPlayer;
        // If several cards share the name, the last one in that location's list is chosen.
        GameCard c = player.GetCards(item.loc).LastOrDefault(g => g.def.name == item.card);
        if (c == null)
        {
            throw new UnityException("Error finding " + item.card + " at " + item.loc);
        }
        return c;
    }

    public void ZoomCard(GameObject o)
    {
        var cs = o.GetComponent<CardScript>();
        zoomImage.texture = cs.FrontTexture;
        zoomCanvas.SetActive(true);
        // Base cards are shown turned -90 degrees about z.
        zoomCardTransform.localRotation = cs.card.def.IsBase ? Quaternion.Euler(new Vector3(0, 0, -90)) : Quaternion.identity;
        // Zooming and unzooming each advance the script by one item.
        ExecuteNextScript();
    }

    public void Unzoom()
    {
        zoomCanvas.SetActive(false);
        ExecuteNextScript();
    }


    /// <summary>
    /// Highlight items call this again at once, so a run of consecutive highlights all turns on
    /// before the next message or input item is shown.
    /// </summary>
    private void ExecuteNextScript()
	{
		var cur = tutorialScript.NextItem();
		if (cur == null)
		{
			AppUi.Instance.BackToMainMenu();
			return;
		}

        PlayAudio(cur.audioFile);

        if (cur is MessageTutorialScriptItem)
        {
			var msg = (cur as MessageTutorialScriptItem);
            // Dismissing the box clears every highlight and advances.
            msgBoxInput.Setup(msg.text, "OK", () =>
            {
                DisableHighlights();
                ExecuteNextScript();
            },
            msg.anchor);

            // Existing input is cleared before the tutorial mode and then the message box mode are
            // pushed.
            AppUi.Instance.NullInput();
            inputMode.PushInputMode();
            msgBoxInput.PushInputMode();
        }
        else if (cur is HighlightTutorialScriptItem)
        {
            EnableHighlight((cur as HighlightTutorialScriptItem).target);
            ExecuteNextScript();
        }
        else if (cur is InputTutorialScriptItem)
		{
			var input = (cur as InputTutorialScriptItem);
			inputMode.allowedCard = FindCard(input);
			inputMode.popup.descriptionLabel.text = input.text;
			inputMode.inputType = input.inputType;
            // Enables the condition named by the item's input type.
            inputMode.activer.ActivateCondition(input.inputType, true);
            inputMode.popup.SetAnchor(input.anchor);

            AppUi.Instance.NullInput();
            if (input.inputType == "DragToPlayOverride")
            {
                // The following item must be an input item; it is consumed here rather than
                // executed, and its text, card and audio are saved for PlayCardTargetOverride.
                InputTutorialScriptItem overrideItem = tutorialScript.NextItem() as InputTutorialScriptItem;
                mOverrideMessage = overrideItem.text;
                mOverrideTarget = FindCard(overrideItem);
                mOverriddenAudioFileSource = overrideItem.audioFile;
            }
            inputMode.PushInputMode();
        }
        else
        {
            // Any other item type stops the tutorial with an exception.
            throw new Exception("Unable to handle " + cur.GetType().Name);
        }
    }

    public override void HandleInputMode()
    {
        GameInputState state = State.OnInput();
        if (state == GameInputState.Default)
        {
            // A return to default input means the scripted step is done, so the script advances.
            ExecuteNextScript();
        }
        else if (state == GameInputState.PlayerResolveEffect)
        {
            ResolveEffectsOverride();
        }
        else
        {
            base.HandleInputMode();
        }
    }

    public void ResolveEffectsOverride()
    {
        // The next item must be an input item supplying prompt, narration and target; otherwise
        // this throws.
        InputTutorialScriptItem effectOverride = tutorialScript.NextItem() as InputTutorialScriptItem;
        if (effectOverride == null)
        {
            throw new NullReferenceException("EffectOverride: expecting input script item");
        }

        PlayAudio(effectOverride.audioFile);

        var game = AppUi.Instance.game;
        // The current player's first pending effect must be a targeted card ability, because only
        // that one is resolved here.
        AbilityEffect currentEffect = game.CurrentPlayer.abilityEffects[0];
        TargetedCardAbility ability = currentEffect.Effect as TargetedCardAbility;

        List<GameCard> targets = new List<GameCard>();
        // Only the scripted card is offered as a target.
        targets.Add(FindCard(effectOverride));

        TargetedCardSelection select = new TargetedCardSelection(effectOverride.text, 1, 1, targets, ability, currentEffect.Source);
        
        selectInputMode.PushInput(select, (CardAbilityInput[] inputs) =>
        {
            CardAbilityInputMap map = CardAbilityInputMap.Empty.AddInput(ability, inputs);
            AppUi.Instance.NullInput();
            // The chosen inputs are bound to the ability and sent as a ResolveEffectMove through
            // the active game controller.
            AppUi.Instance.gameController.ExecuteMove(new ResolveEffectMove(map));
        });
    }

    /// <summary>
    /// Set by the DragToPlayOverride branch and read by PlayCardTargetOverride, so that branch must
    /// run first.
    /// </summary>
    private string mOverrideMessage;
    private GameCard mOverrideTarget; 
    private string mOverriddenAudioFileSource;

    public void PlayCardTargetOverride(GameObject gotarget)
    {
        PlayAudio(mOverriddenAudioFileSource);

        var cs = gotarget.GetComponent<CardScript>();
        var gc = cs.card;

        var ui = AppUi.Instance;

        List<CardMovedRecord> list = new List<CardMovedRecord>();
        CardMovedRecord item = new CardMovedRecord();
        item.Card = gc;
        item.DestIdx = -1;
        item.DestLoc = CardLoc.Played;
        item.PlayerIdx = gc.owner.PlayerId;
        list.Add(item);
        // The UI is told the card moved to the played area before any target is chosen.
        ui.CardsMoved(list, CardMovedReason.PlayShip);

        // The play ability must be a SeqAbility containing a TargetedCardAbility, or First throws.
        var ability = (gc.PlayAbilityHolder.effect as SeqAbility).Abilities.First(ab => ab is TargetedCardAbility);

        List<GameCard> targets = new List<GameCard>();
        targets.Add(mOverrideTarget);

        TargetedCardSelection select = new TargetedCardSelection(mOverrideMessage, 1, 1, targets, ability, gc);

        selectInputMode.PushInput(select, (CardAbilityInput[] inputs) =>
        {
            CardAbilityInputMap map = CardAbilityInputMap.Empty.AddInput(ability, inputs);
            AppUi.Instance.NullInput();
            // The move is only sent after the target has been picked.
            AppUi.Instance.gameController.ExecuteMove(new PlayCardMove(gc, map));
        }
        );
    }

    private void PlayAudio(string filename)
    {
        // Loaded from the Resources path tutorial/voiceovers/; assigning the clip replaces any
        // narration still playing.
        narrationAudioSource.clip = Resources.Load<AudioClip>("tutorial/voiceovers/" + filename);
        narrationAudioSource.Play();
    }

}
