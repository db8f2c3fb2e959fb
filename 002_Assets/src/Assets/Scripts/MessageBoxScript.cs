/*
 * Shows a legacy GUI message panel. uiObject starts hidden. ShowMessage sets the text, enables the
 * OK button only when okmsg is non-empty, and reveals the panel. Hide conceals it again.
 */
using UnityEngine;
using System;

public class MessageBoxScript : MonoBehaviour
{
	public GuiLabel label;
	public GuiButton okBtn;
	
	public GameObject uiObject;
	
	public void Start()
	{
		uiObject.SetActive(false);
	}

	public void ShowMessage(string msg, string okmsg)
	{
		if(okBtn!=null)
		{
			if(String.IsNullOrEmpty(okmsg))
			{
				okBtn.enabled = false;
			}
			else
			{
				okBtn.enabled = true;
				okBtn.text = okmsg;
			}
		}
		label.text = msg;
		uiObject.SetActive(true);
	}
	public void Hide()
	{
		uiObject.SetActive(false);
	}

}
