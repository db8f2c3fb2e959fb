/*
 * Animates a card's emission color and an optional zoom pulse each frame. The color ping-pongs
 * between the two colors of the GlowColor entry matching GlowStyle. In zoom mode the scale drops
 * from ZoomScale times ZoomScaleFrom down to ZoomScaleFrom over ZoomTime, then holds for
 * ZoomStayTime.
 */
using UnityEngine;

[System.Serializable]
public class GlowColor {
	public CardTintStyle style;
	public Color color1;
	public Color color2;
}

public class GlowScript : MonoBehaviour {

	public float GlowTimingOffset = 0.0f;

	public CardTintStyle GlowStyle;
	public GlowColor [] Styles;

	public bool ZoomMode = false;
	public float PingPongTime = 1;
	public float ZoomTime = 1;
	public float ZoomStayTime = 3;
	public float ZoomScale = 2f;
	public Vector3 ZoomScaleFrom = Vector3.one;

	void Start() {
		this.GlowTimingOffset = 0.0f;
	}

	GlowColor FindGlow( CardTintStyle style ) {
		foreach( GlowColor gc in this.Styles ) {
			if( gc.style == style ) {
				return gc;
			}
		}
		// Unmatched styles fall back to the first entry, so Styles needs at least one element.
		return this.Styles[0];
	}

	void Update () {
		var gc = FindGlow( this.GlowStyle );
		// t rises from 0 to 1 over PingPongTime seconds and then falls back, giving a smooth
		// back-and-forth blend.
		var t = Mathf.PingPong(Time.time + GlowTimingOffset, PingPongTime) / PingPongTime;

        // Color glow
        var color = Color.Lerp(gc.color1, gc.color2, t);
        GetComponent<Renderer>().material.SetColor("_Emission", color);

        // zoom effect
        if (this.ZoomMode) {
			// With ZoomTime 1, ZoomStayTime 3 and ZoomScale 2, the scale is 2x at t=0, 1.5x at
			// t=0.5 and 1x at t=1, then holds until the cycle restarts at t=4.
			t = Mathf.Repeat( Time.time, this.ZoomTime + this.ZoomStayTime );
			if (t > this.ZoomTime)
				this.transform.localScale = this.ZoomScaleFrom;
			else
				this.transform.localScale = this.ZoomScaleFrom * (1 + (1 - t/this.ZoomTime) * (this.ZoomScale - 1));
		}
		else
			this.transform.localScale = this.ZoomScaleFrom;
        
	}
}	
