using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class TextScroller  : GuiElement {
	
	public string labelStyle = "label";
	public string bkgStyle = "scrollview";
	public string vertScrollStyle = "verticalscrollbar";

	
	private Vector2 mScrollPos = Vector2.zero;
	string _text;
	List<string> _texts = new List<string>();
	public string text {
		get { return _text; }
		set {
			// "||" separates paragraphs. Each one is trimmed and ends with a newline. Text with no
			// "||" becomes one paragraph, and null throws here.
			_text = value;
			_texts = _text.Split(new string[] {"||"}, System.StringSplitOptions.None)
				.Select(s => s.Trim() + System.Environment.NewLine).ToList();
		}
	}
	
	void OnGUI() {
		Rect r = BaseDraw();
		
		// GUILayout.BeginArea and GUILayout.EndArea should only ever be called from OnGUI
		// GUILayout.BeginArea is needed here to override the default GUI area (full screen) and limit the area we are drawing within.

		GUI.skin = skin;
		GUILayout.BeginArea(r);
		// The returned position is stored so scrolling persists across OnGUI calls.
		this.mScrollPos = GUILayout.BeginScrollView(mScrollPos, false,
			false, skin.horizontalScrollbar, skin.GetStyle(this.vertScrollStyle), skin.GetStyle(this.bkgStyle));
		
		// One label is drawn per paragraph, in order.
		for (int i = 0; i < _texts.Count; i++) {
			GUILayout.Label(_texts[i], skin.GetStyle(this.labelStyle));
		}

		// End the ScrollView.
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}


}
