/*
 * Holds a yes/no dialog's buttons and label and shows or hides it by activating its GameObject.
 */
using UnityEngine;

public class DialogBoxScript : MonoBehaviour {
	
	public GuiButton yesBtn;
	public GuiButton noBtn;
	public GuiLabel label;
	
	public delegate void Handler();

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

}
