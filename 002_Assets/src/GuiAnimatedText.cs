/*
 * Animates an IMGUI text button through a list of phases. In play mode, Start sums the durations
 * and turns each Location into a running total of the earlier ones. Update finds the two phases
 * around the elapsed time and blends color, rect and font size through the later phase's curve.
 * OnGUI draws at a scale relative to GuiScaleH and sends targetMessage to target when clicked. In
 * edit mode only phase 0 is drawn.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimateTextPhase
{
	/// <summary>
	/// After OnGUI's scaling, all four values end up as fractions of the screen's width and height.
	/// </summary>
	public Rect Location;
	public Color FontColor;
	public Color GuiColor;
	public float AnimTime;
	public float FontSize;
	public AnimationCurve Curve;
}

[ExecuteInEditMode]
public class GuiAnimatedText : MonoBehaviour 
{
	public GUIStyle Style;

	public string Text = string.Empty;

	public int guiDepth = 10;
	public int GuiScaleH = 768;

	public AnimateTextPhase[] Phases = new AnimateTextPhase[]{
		new AnimateTextPhase(){
			Location = new Rect(0f,0f,0.2f,0.2f),
			FontColor = Color.white,
			GuiColor = Color.white,
			AnimTime = 0f,
			FontSize = 20f,
			Curve = AnimationCurve.Linear(0f,0f,1f,1f),
			}
		};

	public GameObject target;
	public string targetMessage;
	public object targetParam;

	public bool repeat;
	public bool destroyOnDone;

	private float myTotalTime;
	private float myStartTime;

	private Color myColor;
	private Color myGuiColor;
	private Rect myRect;
	private int myFontSize;
	
	private float myTimeInto;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start()
	{
		if (Application.isPlaying == false)
			return;
		myStartTime = Time.time;
		myTotalTime = 0f;
		foreach (var phase in Phases)
		{
			myTotalTime += phase.AnimTime;
		}

		for (int i = 1; i < Phases.Length; i++)
		{
			// Location becomes cumulative. For example, phase 0 x = 0.1 and phase 1 x = 0.2 give
			// phase 1 an x of 0.3.
			Phases[i].Location = AddRect(Phases[i - 1].Location, Phases[i].Location );
		}
		// Phase 0 is only the starting pose, because BetweenPhase counts from phase 1, so its
		// AnimTime is left out of the total.
		myTotalTime -= Phases[0].AnimTime;
	}

	/// <summary>
	/// Adds the rect.
	/// </summary>
	/// <returns>The rect.</returns>
	/// <param name="a">The first rect.</param>
	/// <param name="b">The second rect.</param>
	private Rect AddRect(Rect a, Rect b)
	{
		return new Rect(a.x + b.x, a.y + b.y, a.width + b.width, a.height + b.height);
	}
	
	/// <summary>
	/// Lerp the specified a, b and t.
	/// </summary>
	/// <param name="a">The start rect.</param>
	/// <param name="b">The end rect.</param>
	/// <param name="t">The interpolation factor.</param>
	private Rect lerp(Rect a, Rect b, float t)
	{
		return new Rect(Mathf.Lerp(a.x,b.x,t), 
		                Mathf.Lerp(a.y,b.y,t),
		                Mathf.Lerp(a.width,b.width,t),
		                Mathf.Lerp(a.height,b.height,t));
	}
	
	/// <summary>
	/// Finds the phases that the given time lies between.
	/// </summary>
	/// <param name="t">T.</param>
	/// <param name="A">The phase before.</param>
	/// <param name="B">The phase after.</param>
	private void BetweenPhase(float t, out float timeInto, out AnimateTextPhase A, out AnimateTextPhase B)
	{
		A = null;
		B = null;
		timeInto = 0f;
		// Before the start, or with a single phase, A and B are both phase 0, and Update's A == B
		// check turns that into percent 1.
		if (t <= 0f || Phases.Length == 1) {
			A = Phases[0];
			B = Phases[0];
			timeInto = Mathf.Repeat(t, myTotalTime);
		} else if (t >= myTotalTime) {
			A = Phases[Phases.Length - 1];
			B = Phases[Phases.Length - 1];
			timeInto = Mathf.Repeat(t, myTotalTime);
		}
		else 
		{
			// t > 0
			for (int i = 1; i < Phases.Length; i++)
			{
				// Walks the phases by subtracting durations. For AnimTimes [0, 1, 2] and t = 1.5,
				// phase 1 leaves 0.5, which falls in phase 2, so A = phase 1, B = phase 2 and the
				// blend is 0.5 / 2 = 0.25.
				if (t <= Phases[i].AnimTime)
				{
					timeInto = t;
					A = Phases[i-1];
					B = Phases[i];
					return;
				}
				t -= Phases[i].AnimTime;
			}
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		if (Application.isPlaying == false)
			return;
		var t = 0f;
		t = Time.time - myStartTime;
		if (repeat)
		{
			// Repeat wraps time into one cycle. Otherwise, once past the total, the object is
			// destroyed; Destroy takes effect after this frame, so the rest of Update still runs.
			t = Mathf.Repeat(t, myTotalTime);
		}
		else if (destroyOnDone && t > myTotalTime)
		{
			Destroy(this.gameObject);
		}
		var A = Phases[0];
		var B = Phases[0];
		BetweenPhase(t, out myTimeInto, out A, out B);
		// The raw fraction goes through B's curve before any blending.
		var percent = A == B ? 1f : myTimeInto / B.AnimTime;
		percent = B.Curve.Evaluate(percent);
		myGuiColor = Color.Lerp(A.GuiColor, B.GuiColor, percent);
		myColor = Color.Lerp(A.FontColor, B.FontColor, percent);
		myRect = lerp(A.Location, B.Location, percent);
		myFontSize = (int)Mathf.Round(Mathf.Lerp(A.FontSize, B.FontSize, percent));
	}
	
	/// <summary>
	/// Raises the GUI event.
	/// </summary>
	void OnGUI()
	{
		if (Text.Length == 0)
			return;

		GUI.depth = guiDepth;

		// The scale s maps GuiScaleH GUI units onto the screen height.
		var s = (float)Screen.height/GuiScaleH;
		var m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(s, s, 1f));
		GUI.matrix = m;

		if(Application.isPlaying == false)
		{
			myRect = Phases[0].Location;
			Rect posRect = new Rect(myRect.x * (Screen.width / s), myRect.y * GuiScaleH, 
                        (Screen.width * myRect.width) / s, myRect.height * GuiScaleH);
			
			GUI.Label(posRect, this.Text, Style);
		}
		else
		{
			// A copy is made so that the per-frame color and size never change the shared Style.
			var internalStyle = new GUIStyle(Style);
			internalStyle.normal.textColor = myColor;
			internalStyle.fontSize = myFontSize;
			
			GUI.color = myGuiColor;
			Rect posRect = new Rect(myRect.x * (Screen.width / s), myRect.y * GuiScaleH, 
                        (Screen.width * myRect.width) / s, myRect.height * GuiScaleH);
			
			if (GUI.Button(posRect, this.Text, internalStyle))
			{
				if (target != null)
				{
					target.SendMessage(targetMessage, targetParam);
				}
			}
		}
	}
}

/// <summary>
/// Queue item for GuiAnimatedTextPusher, whose fields are copied onto each new GuiAnimatedText.
/// </summary>
public class AnimatedTextMessage 
{
	public string message;
	public GameObject target;
	public string targetMessage;
	public object targetParam;
}
