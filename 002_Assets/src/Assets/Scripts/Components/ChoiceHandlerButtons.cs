/*
 * Presents ability choices as buttons on the ship and base zoom panels, so Init and ShowUi have
 * nothing to do. Each button pops the input handler and then reports its index through
 * selectionDelegate. A single ability always reports 0. Closing the panel reports a cancel.
 */
using System.Linq;
using UnityEngine;

public class ChoiceHandlerButtons : ChoiceHandlerBase
{	
    public ZoomPanelManager shipZoomPanelManager;
    public ZoomPanelManager baseZoomPanelManager;

    protected override void ShowUi()
	{
        
	}

	protected override void Init()
	{
		
	}

	protected override void ProcessSingleAbility(GameCard gameCard, CardAbilityHolder holder)
	{
		ZoomPanelManager.SetupPanels(gameCard, shipZoomPanelManager, baseZoomPanelManager, new[]
		{
			new ZoomPanelManagerButton(holder.effect.GetDescription(), () =>
			{
				AppUi.Instance.PopInputHandler();
				selectionDelegate(0);
			})
		});
	}

	
	protected override void ProcessChoiceAbility(GameCard gameCard, CardAbility ability)
	{
		var cardChoiceAbility = (ChoiceAbility) ability;

		// idx is the position given by Select, so the third choice reports 2.
		ZoomPanelManager.SetupPanels(gameCard, shipZoomPanelManager, baseZoomPanelManager, cardChoiceAbility.Choices.Select((ch, idx)=>
			new ZoomPanelManagerButton(ch.Title, () =>
			{
				AppUi.Instance.PopInputHandler();
				selectionDelegate(idx);
			})
		).ToArray());
	}

	/// <summary>
	/// The cancel delegate runs before the handler is popped.
	/// </summary>
	public void OnPanelClose()
	{
		cancelDelegate();
		AppUi.Instance.PopInputHandler();
	}
	
	public override void Deactivate()
	{
		this.shipZoomPanelManager.gameObject.SetActive(false);
		this.baseZoomPanelManager.gameObject.SetActive(false);
	}
}
