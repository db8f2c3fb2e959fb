/*
 * Holds inspector-wired UnityEvents that ControllerBehavior chooses between by priority. The
 * highest-priority handler with listeners for an event wins.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControllerInputHandler : MonoBehaviour
{
    public int priority;
    public UnityEvent OnCancel;
    public UnityEvent OnButton3;
    public UnityEvent OnButton4;
    public UnityEvent OnRightTrigger;
    public UnityEvent OnMove;

    public void FireButtonClick(Button button)
    {
        button.onClick.Invoke();
    }
}
