/*
 * Scrolls the credits text in a loop: Update moves a fractional offset forward and steps to the
 * next line when it reaches 1. OnGUI then draws numVisibleLines lines from that index, shifted up
 * by the offset. Lines that begin "H:" lose that prefix and take the header colour.
 */
using System;
using UnityEngine;

public class CreditsScreenScript : StartMenuScreen {
	private string[] mTextLines;
	private float mOffsetY;
	private int mVisLineIdx;

	public string labelStyle = "label";
	public int numVisibleLines = 10;
	public float scrollSpeed = .01f;
	public Color normalColor = Color.white;
	public Color headerColor = Color.yellow;

	public void Start() {
		base.Start();
		var str = AppUtils.LoadTextResource("credits", "txt");
		mTextLines = str.Split('\n');
	}

	public void Update() {
		base.Update();
		mOffsetY += scrollSpeed * Time.deltaTime;
		if (mOffsetY >= 1) {
			mOffsetY = 0;
			// At the default speed of .01 per second, each line takes 100 seconds. The modulo
			// wraps back to the first line; Split returns at least one element, so Length is never
			// zero.
			mVisLineIdx = (mVisLineIdx + 1) % mTextLines.Length;
		}
	}

	private Color clr(Color c, float alpha) {
		return new Color(c.r, c.g, c.b, alpha);
	}

	public void OnGUI() {
		var rc = BaseDraw();
		// The top line fades out and the bottom line fades in as the offset grows: at 0.25 their
		// alphas are 0.75 and 0.25.
		rc.y -= location.height * mOffsetY * GuiScaleH;

		GUIStyle labelStyle = new GUIStyle(skin.GetStyle(this.labelStyle));
		labelStyle.alignment = TextAnchor.MiddleCenter;
		for (int i = 0; i < numVisibleLines; i++) {
			Color c = normalColor;
			string line = mTextLines[(mVisLineIdx + i) % mTextLines.Length];
			if (line.StartsWith("H:")) {
				line = line.Substring(2);
				c = headerColor;
			}

			GUIStyle thisLabelStyle = labelStyle;
			if (i == 0) {
				thisLabelStyle.normal.textColor = clr(c, 1 - mOffsetY);
			} else if (i == numVisibleLines - 1) {
				thisLabelStyle.normal.textColor = clr(c, mOffsetY);
			} else {
				thisLabelStyle.normal.textColor = clr(c, 1);
			}
			GUI.Label(rc, line, thisLabelStyle);
			rc.y += rc.height;
		}
	}
}
