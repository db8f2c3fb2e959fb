/*
 * Legacy GUI element that only runs the base drawing step. ApplyResolution reads the width, height
 * and fullscreen preferences and applies them when both sizes are positive.
 */
using UnityEngine;

/// <summary>
/// Check Scroller set as well - put buttons in the same order as the scroller
/// </summary>
[ExecuteInEditMode]
public class SettingsResolution : GuiElement {

	Vector2 mScrollPos = Vector2.zero;

	public string labelStyle = "label";
	public string buttonStyle = "button";
	public string selectedButtonStyle = "button";

	public string bkgStyle = "scrollview";
	public string vertScrollStyle = "verticalscrollbar";

	void OnGUI() {
		var layout = BaseDraw();
	}

	public void ApplyResolution() 
	{
		bool fullscreen = PlayerPrefs.GetInt("resolution.fullscreen", 0) > 0;
		int width = PlayerPrefs.GetInt("resolution.width", 0);
		int height = PlayerPrefs.GetInt("resolution.height", 0);
		// Unset preferences read as 0, so nothing changes until a width and height have been
		// stored.
		if(width > 0 && height > 0) {
			Screen.SetResolution(width, height, fullscreen);
            PlatformAdjustScript.AdjustDragThreshold();
        }
    
    }

    public static void RestoreResolution()
    {
		
    }
}
