using System.Linq;
using qualenia.cardsystem;
using UnityEngine;

// What a card in a state of an input mode does: the click, drag and pointer handlers on this object
// become the card's.
public class QualeniaInputAssignment : MonoBehaviour
{
    public GameObject target;

    public virtual void Assign()
    {
        var trigger = target.GetComponent<FlexEventTrigger>();
        if (trigger != null)
        {
            trigger.SetHandlers(GetComponents<MonoBehaviour>().OfType<IFlexHandler>());
        }
    }
}
