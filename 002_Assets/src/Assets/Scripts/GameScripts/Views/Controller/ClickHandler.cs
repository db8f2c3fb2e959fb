using qualenia.cardsystem;
using UnityEngine;
using UnityEngine.EventSystems;

// A click on a card: the left and the right click call what the board wired to them, with the card.
public class ClickHandler : MonoBehaviour, IFlexClick
{
    public TargetEvent leftClick;
    public TargetEvent rightClick;
    public bool handlesRightClick;

    public virtual void OnLeftClick(PointerEventData eventData)
    {
        leftClick.Invoke(eventData.pointerPress);
    }

    public virtual void OnRightClick(PointerEventData eventData)
    {
        rightClick.Invoke(eventData.pointerPress);
    }

    public virtual bool IsHandlesRightClick()
    {
        return handlesRightClick;
    }
}
