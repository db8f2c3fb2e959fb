/*
 * Blends a UI Graphic's color back and forth like the IMGUI version. Timing restarts at color1 on
 * every enable, and the color resets to color1 on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashingUIElementScript : MonoBehaviour 
{
	public Graphic target;
	public Color color1 = Color.white;
	public Color color2 = Color.blue;
	public float flashTime = 1.0f;
	
	private float startTime;

	void Update ()
	{
		// Subtracting startTime makes each enable start at color1; PingPong divided by flashTime
		// stays within 0..1.
		float lerp = Mathf.PingPong(Time.time - startTime, flashTime) / flashTime;
		target.color = Color.Lerp(color1, color2, lerp);
	}

	void OnEnable()
	{
		startTime = Time.time;
	}

	void OnDisable()
	{
		if (target != null)
		{
			target.color = color1;
		}
	}
}
