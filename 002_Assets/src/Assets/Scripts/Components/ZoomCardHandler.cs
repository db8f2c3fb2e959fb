/*
 * Shows a zoomed card on the ship and base zoom panels as a pushed input mode. Both zoom methods
 * push a factory that finds the card through the target's CardScript, sets up the panels with
 * buttons, and activates this mode. The factory returns a disposable that calls Deactivate and so
 * hides the panels. ZoomCardViewOnly passes no buttons, while ZoomCard turns each action the game
 * offers for the card into a button.
 */
using System;
using System.Linq;
using UnityEngine;

public class ZoomCardHandler : QualeniaInputMode
{
    public ZoomPanelManager shipZoomPanelManager;
    public ZoomPanelManager baseZoomPanelManager;

    private ZoomPanelManager mActiveZoomPanel;

    public void ZoomCardViewOnly(GameObject tgt)
    {

        // The card lookup and panel setup are deferred into the factory, so they run when the card
        // system invokes it.
        AppUi.Instance.cardSystem.PushInputMode(() =>
        {
            var gameCard = tgt.GetComponent<CardScript>().card;
            var actions = new ZoomPanelManagerButton[] { };
            
            ZoomPanelManager.SetupPanels(gameCard, shipZoomPanelManager, baseZoomPanelManager, actions);
            
            Activate();

            return new EmptyDisposable(Deactivate);
        }, "ZoomCardHandler");
    }

    public void ZoomCard(GameObject tgt)
    {
        AppUi.Instance.cardSystem.PushInputMode(() =>
        {
            var gameCard = tgt.GetComponent<CardScript>().card;
            // Acquire and Play get fixed labels, while Ability and Attack use the action's
            // description. Attack passes the game object rather than the card. Any other action
            // type throws ArgumentException.
            var actions = AppUi.Instance.game.GetCardActions(gameCard).Select(act =>
            {
                switch (act.actionType)
                {
                    case GameCardActionType.Acquire:
                        return new ZoomPanelManagerButton("Acquire", () => AppUiCardActions.Instance.AcquireCard(gameCard));
                    case GameCardActionType.Play:
                        return new ZoomPanelManagerButton("Play", () => AppUiCardActions.Instance.PlayCard(gameCard, act));
                    case GameCardActionType.Ability:
                        return new ZoomPanelManagerButton(act.Description, () => AppUiCardActions.Instance.UseCardAbility(gameCard, act));
                    case GameCardActionType.Attack:
                        return new ZoomPanelManagerButton(act.Description, () => AppUiCardActions.Instance.AttackCard(tgt));
                    default:
                        throw new ArgumentException(act.actionType.ToString());
                }
            }).ToArray();

            ZoomPanelManager.SetupPanels(gameCard, shipZoomPanelManager, baseZoomPanelManager, actions);
            
            Activate();

            return new EmptyDisposable(Deactivate);
        }, "ZoomCardHandler");
    }

	/// <summary>
	/// Closing the panel pops this mode off the input stack.
	/// </summary>
	public void OnPanelClose()
	{
		PopInputMode();
	}

	/// <summary>
	/// The base deactivation runs first, then both panels are hidden.
	/// </summary>
	public override void Deactivate()
	{
		base.Deactivate();
		this.shipZoomPanelManager.gameObject.SetActive(false);
		this.baseZoomPanelManager.gameObject.SetActive(false);
	}
}
