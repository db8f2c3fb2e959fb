/*
 * Moves a button through stateSprites on each click, wrapping after the last one (with three
 * sprites, index 2 goes to 0). It reports the new index through onStateChange.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventInt : UnityEvent<int> {}

public class ToggleWithMultiStates : MonoBehaviour
{
    public int stateIdx;
    public Image stateIcon;
    public Sprite[] stateSprites;

    [SerializeField]
    public UnityEventInt onStateChange = new UnityEventInt();

    public void OnClick ()
    {
        stateIdx++;
        if (stateIdx > stateSprites.Length - 1)
        {
            stateIdx = 0;
        }
        stateIcon.sprite = stateSprites [stateIdx];
        if (onStateChange != null)
        {
            onStateChange.Invoke (stateIdx);
        }
    }
}
