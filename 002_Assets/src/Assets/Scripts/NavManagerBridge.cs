/*
 * Provides a custom fade-out for legacy GUI screens. CustomFadeOut first disables every GuiElement
 * under this object, then over 0.5 seconds lerps GuiColor. If the next screen is not standalone,
 * it fades this screen from white to clear; if it is standalone, it fades a newly instantiated
 * blocker prefab from clear to black. The loop stops early if this object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NavManagerBridge : UiScreen, ICustomScreenFade
{
	// Recursively set the gui color
	private void SetTargetColor(GameObject gobj, Color c)
	{
		if(gobj==null) return;

		var controls = gobj.GetComponents<GuiElement>();
		foreach(var control in controls)
		{
			control.GuiColor = c;
		}
		
		for(int i=0; i<gobj.transform.childCount; ++i)
		{
			SetTargetColor(gobj.transform.GetChild(i).gameObject, c);
		}
	}

	private static void DisableControl(GameObject go)
	{
		if(go==null) return;

		GuiElement elem = go.GetComponent<GuiElement>();
		if(elem!=null)
		{
			elem.ControlEnabled = false;
		}

		// Disable recursively all children
		for(int i=0; i<go.transform.childCount; ++i)
		{
			Transform child = go.transform.GetChild(i);
			DisableControl(child.gameObject);
		}
	}
	
	public IEnumerator CustomFadeOut(bool nextIsStandalone)
	{
		DisableControl(gameObject);

		float startTime = Time.time;
		Color startColor = nextIsStandalone ? Color.clear : Color.white;
		Color endColor = nextIsStandalone ? Color.black : Color.clear;
		float animTime = 0.5f; // You can tune this
		
		GameObject disable = GameObject.Instantiate(Resources.Load("prefabs/LegacyGuiDisableButon")) as GameObject;
		
		while(true)
		{
			float t = (Time.time - startTime) / animTime;
			// The clamp makes the last frame land exactly on endColor. For example, 0.6 s elapsed
			// gives t = 1.2, which is clamped to 1.
			t = Mathf.Min(t, 1);
			
			if(this==null || this.gameObject==null)
			{
				yield break;
			}
			
			SetTargetColor(nextIsStandalone ? disable : gameObject, Color.Lerp(startColor,endColor,t));
			
			if(t >= 1) break;
			
			yield return 0;
		}
		
		// Only the non-standalone case destroys the blocker. In the standalone case it stays in
		// place, faded to black.
		if(!nextIsStandalone)
		{
			GameObject.Destroy(disable);
		}
	}

}
