/*
 * Each frame blends the target's GuiColor from color1 to color2 over flashTime seconds and back,
 * driven by global time.
 */
using UnityEngine;

public class FlashingGuiElementScript : MonoBehaviour {

	public GuiElement target;
	public Color color1 = Color.white;
	public Color color2 = Color.blue;
	public float flashTime = 1.0f;


	void Update () {
		float lerp = Mathf.PingPong(Time.time, flashTime) / flashTime;
		
		target.GuiColor = Color.Lerp(color1, color2, lerp);
	}
}
