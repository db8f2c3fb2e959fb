/*
 * Static Show instantiates a fresh MsgBox prefab from Resources and sets its label and close
 * callback. Close destroys the instance, then runs the callback. Unity applies Destroy after the
 * current update, so the callback still runs.
 */
using UnityEngine;
using System;

public class MsgBoxScript : MonoBehaviour
{
	public GuiLabel label;
	
	public static void Show(string txt)
	{
		Show(txt,null);
	}
	
	public static void Show(string txt, Action dlg)
	{
		GameObject box = GameObject.Instantiate(Resources.Load("prefabs/MsgBox")) as GameObject;
		box.GetComponent<MsgBoxScript>().Text = txt;
		box.GetComponent<MsgBoxScript>().OnCloseDelegate = dlg;
	}
	
	public string Text
	{
		set
		{
			label.text = value;
		}
	}
	
	public void Close()
	{
		GameObject.Destroy(gameObject);
		if(OnCloseDelegate != null)
		{
			OnCloseDelegate();
		}
	}
	public Action OnCloseDelegate;
}
