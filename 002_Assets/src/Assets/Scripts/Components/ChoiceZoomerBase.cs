/*
 * Zoomer-side counterpart of the choice handlers. It holds a ChoiceHandlerBase given by Setup, so
 * Setup must run before Show. Show pushes that handler's input mode, clears the delegates, calls
 * Init, sends the action's effect to the choice or single-ability hook, and then calls ShowUi. All
 * of these steps run directly rather than being queued on the animation controller.
 */
using System.Collections.Generic;
using com.belvaro;

public abstract class ChoiceZoomerBase : UnityEngine.MonoBehaviour
{
	protected ChoiceHandlerBase input;

	protected GameCard              card  = null;
	protected CardAbilityTrigger trigger = CardAbilityTrigger.None;

	protected List<System.Action<int>> _delegates = new List<System.Action<int>>();

	public void Setup(ChoiceHandlerBase input)
	{
		this.input = input;
	}

	public void Show(GameCard gameCard, GameCardAction action)
	{
		card   = gameCard;
		trigger = action.AbilityHolder.trigger;
		input.PushInputMode();//only push for choices outside this input mode, which by default by definition are buttons
		
		_delegates.Clear();
		
		Init();

		if (action.AbilityHolder.effect is ChoiceAbility)
		{
			ProcessChoiceAbility(gameCard, action.AbilityHolder.effect);
		}
		else
		{
			ProcessSingleAbility(gameCard, action.AbilityHolder.effect);			
		}
		
		ShowUi();    
	}
		
	
	/// <summary>
	/// Same contract as the handler's OnButtonClick: i must index an entry that a subclass added to
	/// _delegates.
	/// </summary>
	public void OnButtonClick(int i)
	{
		QualeniaLogger.Log("[OnButtonClick] i = " + i + " | this._delegates = " + this._delegates.Count);
		_delegates[i](i);			
	}

	protected abstract void Init();

	protected abstract void ShowUi();

	protected abstract void ProcessSingleAbility(GameCard gameCard, CardAbility ability);

	protected abstract void ProcessChoiceAbility(GameCard gameCard, CardAbility ability);
}
