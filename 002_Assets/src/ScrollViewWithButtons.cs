/*
 * Each click moves the Scrollbar by buttonSensitivity, up raising its value. When disableButtons
 * is set, CheckScrollPosition disables the button whose end (1 or 0) has been reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewWithButtons : MonoBehaviour
{
    public float buttonSensitivity = 0.05f;
    public Scrollbar scrollbar;
    public bool disableButtons;
    public Button upButton;
    public Button downButton;
	
    public void OnUpClick()
    {
        scrollbar.value += buttonSensitivity;
    }
	
    public void OnDownClick()
    {
        scrollbar.value -= buttonSensitivity;
    }
	
    public void CheckScrollPosition()
    {
        if (!disableButtons)
            return;
        if (upButton != null)
            upButton.interactable = scrollbar.value < 1.0f;
        if (downButton != null)
            downButton.interactable = scrollbar.value > 0.0f;
    }
}
