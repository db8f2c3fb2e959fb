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
		GameObject obj = GameObject.Instantiate(Resources.Load("prefabs/MsgBox")) as GameObject;
		obj.GetComponent<MsgBoxScript>().Text = txt;
		obj.GetComponent<MsgBoxScript>().OnCloseDelegate = dlg;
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
