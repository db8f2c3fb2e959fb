/*
 * Presents an ability choice as card images. Init empties the ship and base scrollers, hands the
 * fixed choices pool to homeScroller and hides every choice object. The Process methods give the
 * choice objects menu textures, place them over the source card and activate them. For each option
 * they also append one callback to _delegates. ShowUi animates the active choices into the ship or
 * base scroller, depending on the card's orientation. A selected option pops the input handler and
 * then passes its index to selectionDelegate, while Cancel pops the handler and calls
 * cancelDelegate.
 */
using System;
using UnityEngine;
using com.belvaro;

public class ChoiceHandlerImages : ChoiceHandlerBase
{
    public QualeniaBaseScroller ShipsScroller;
    public QualeniaBaseScroller BasesScroller;
    
	public QualeniaBaseScroller homeScroller;
	
	public GameObject[] choices;

	/// <summary>
	/// Counts the leading active choices and stops at the first inactive one. For example, active,
	/// active, inactive, active gives 2.
	/// </summary>
	private int NumChoices
	{
		get
		{
			for (int i = 0; i < choices.Length; i++)
			{
				if (!choices[i].activeSelf)
				{
					return i;
				}
			}
			return choices.Length;
		}
	}


    private QualeniaBaseScroller GetScroller()
    {    	
        // Landscape cards use the bases scroller, all others the ships scroller.
        return card.def.IsLandscape ? BasesScroller : ShipsScroller;
    }

    protected override void ShowUi()
	{
		var anim = new MoveCardAnim();
        var scroller = GetScroller();
		// lastAnim is never reassigned, so every AddMove receives null as its previous animation;
		// choice i goes to slot i.
		IQualeniaAnim lastAnim = null;
		for (int i = 0; i < NumChoices; i++)
		{
			anim.AddMove(choices[i], scroller, i, lastAnim);
        }
        
		AppUi.Instance.animController.Add(anim);
	}

	protected override void Init()
	{
		ShipsScroller.ResetElements(new GameObject[0]);
		BasesScroller.ResetElements(new GameObject[0]);
		homeScroller.ResetElements(choices);

		foreach (var choice in choices)
		{
			choice.SetActive(false);
		}
	}

	protected override void ProcessSingleAbility(GameCard gameCard, CardAbilityHolder holder)
	{
		var cardObject = choices[0];

		var menuPostfix = holder.menuPostfix;

		// With no postfix on the holder, it comes from the trigger. Any trigger other than these
		// four throws ArgumentOutOfRangeException.
		if (string.IsNullOrEmpty(menuPostfix))
		{
			switch (this.trigger)
			{
				case CardAbilityTrigger.Action:
					menuPostfix = "action";
					break;
				case CardAbilityTrigger.Scrap:
					menuPostfix = "scrap";
					break;
				case CardAbilityTrigger.Ally:
					menuPostfix = "ally";
					break;
				case CardAbilityTrigger.Mission:
					menuPostfix = "mission";
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		// First tries a card-specific texture such as menu/<card>-scrap, and falls back to one
		// named by the effect description if nothing loads.
		cardObject.GetComponent<CardScript>().SetFront(
			Resources.Load<Texture2D>(string.Format("menu/{0}-{1}", gameCard.def.name, menuPostfix)) ??
			Resources.Load<Texture2D>(string.Format("menu/{0}", holder.effect.GetDescription()))
		);
        // The image takes the source card's transform so it starts where the card is.
        var transformAr = new TransformStruct(gameCard.gameObject.transform);
        transformAr.SetTransform(cardObject.transform);
        cardObject.SetActive(true);
        
        AddButton(holder.effect.GetDescription(), (idx) =>
		{
            QualeniaLogger.Log("cardChoiceAbility SELECTED | idx = " + idx);
			OnPanelClose();
			selectionDelegate(idx);
        });
        
	}

	protected override void ProcessChoiceAbility(GameCard gameCard, CardAbility ability)
	{
		var cardChoiceAbility = (ChoiceAbility) ability;
		
		for (int i = 0; i < cardChoiceAbility.Choices.Length; i++)
		{
			// The choices pool must hold at least as many objects as the ability has options.
			var cardObject = choices[i];
			cardObject.GetComponent<CardScript>().SetFront(
				Resources.Load<Texture2D>(string.Format("menu/{0}-choice{1}", gameCard != null ? gameCard.def.name : "null", i)) ??
				Resources.Load<Texture2D>(string.Format("menu/{0}", cardChoiceAbility.Choices[i].Title))
			);

            // Without a card, textures use "null" as the card name, and the object is neither
            // positioned nor activated, so NumChoices and ShowUi skip it.
            if (gameCard != null)
            {
                var transformAr = new TransformStruct(gameCard.gameObject.transform);
                transformAr.SetTransform(cardObject.transform);
                cardObject.SetActive(true);
            }

            AddButton(cardChoiceAbility.Choices[i].Title, (idx) =>
			{
                QualeniaLogger.Log("Ability SELECTED | idx = " + idx);
				OnPanelClose();
				selectionDelegate(idx);
			});
		}
	}

	public void OnPanelClose()
	{
		QualeniaLogger.Log("[ChoiceAbilityCardHandler] Choice Selection canceled");
		AppUi.Instance.PopInputHandler();
	}
	
	public void Cancel()
	{
		OnPanelClose();
		
		cancelDelegate();
	}
	
	private void AddButton(string text, Action<int> act)
	{
		_delegates.Add(act);
	}
}
