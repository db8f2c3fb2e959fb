/*
 * Immediate-mode GUI panel that lists every quality level as a button in a scroll view, drawing
 * the current level with the selected style. Picking a level while controls are enabled shows a
 * message box. Its confirm action applies the level, stores it under a preference key and quits
 * the app.
 */
using UnityEngine;

/// <summary>
/// Check Scroller set as well - put buttons in the same order as the scroller
/// </summary>
[ExecuteInEditMode]
public class SettingsQuality : GuiElement {

	/// <summary>
	/// Kept between OnGUI calls so the scroll offset survives each frame's redraw.
	/// </summary>
	Vector2 mScrollPos = Vector2.zero;

	public string labelStyle = "label";
	public string buttonStyle = "button";
	public string selectedButtonStyle = "button";

	public string bkgStyle = "scrollview";
	public string vertScrollStyle = "verticalscrollbar";

	void SetQualityLevel(int i) {
		MsgBoxScript.Show("The app will now quit to apply the changes", 
			() => {
				QualitySettings.SetQualityLevel(i, false);
				PlayerPrefs.SetInt("QualitySettings.QualityLevel", i);
				PlayerPrefs.Save();				
				Application.Quit();				
			}
			
		);
	}

	void OnGUI() {
		var layout = BaseDraw();
		GUI.skin = skin;
		GUILayout.BeginArea(layout);

		GUILayout.Label("Graphics Quality:", skin.GetStyle(labelStyle));
		
		
		
		mScrollPos = GUILayout.BeginScrollView(mScrollPos, false, false, skin.horizontalScrollbar, skin.GetStyle(vertScrollStyle), skin.GetStyle(bkgStyle));
			string[] names = QualitySettings.names;
			int selectedQuality = QualitySettings.GetQualityLevel();
			for (int i = 0; i < names.Length; i++)
			{				
				GUI.depth = guiDepth + 1;
				GUIStyle style = (i == selectedQuality) ? skin.GetStyle(selectedButtonStyle) : skin.GetStyle(buttonStyle);
				// The button is drawn every frame either way; ControlEnabled only stops a click
				// from acting.
				if (GUILayout.Button(names[i], style) && ControlEnabled)
				{					
					SetQualityLevel(i);
				}
			}
		GUILayout.EndScrollView();
	
		GUILayout.EndArea();
	}

    public static void RestoreQuality()
    {
		
    }
}
