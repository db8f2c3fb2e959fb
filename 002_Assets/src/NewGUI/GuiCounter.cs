/*
 * Shows an integer that rolls smoothly to a new value, like an odometer. Setting TargetValue
 * records the current display value and the start time, and computes an end time from the
 * distance. OnGUI interpolates the display value each frame and draws the two neighbouring
 * integers sliding and cross-fading by its fractional part. Position fractions are relative to the
 * screen, while sizes and fonts scale by screen height over GuiScaleH.
 */
using UnityEngine;

public class GuiCounter : MonoBehaviour {

    public float Speed = 0.5f;
    public float MaxTime = 1.0f;
    public int GuiScaleH = 768;

    public Rect Location;
    public GUIStyle Style;
    public int FontSize = 0;
    public float LineHeight;

    /// <summary>
    /// Jumps straight to v with no animation.
    /// </summary>
    public void ResetValue(int v) {
        mTargetValue = v;
        mDisplayValue = v;
    }

    float mStartTime = 0;
    float mStartDisplayValue = 0;
    float mEndTime = 0.5f;
    float mDisplayValue = 0;

    int mTargetValue = 0;
    public int TargetValue {
        get { return this.mTargetValue; }
        set {
            // The distance is measured from what is shown now, so retargeting during an animation
            // continues from the current display.
            float d = Mathf.Abs(value - this.mDisplayValue);
            // Setting the value already displayed starts no animation and leaves the target
            // unchanged.
            if (d == 0)
                return;

            mStartTime = Time.time;
            mStartDisplayValue = mDisplayValue;

            // Speed is seconds per unit, capped at MaxTime. With Speed 0.5 and MaxTime 1, going
            // from 10 to 11 takes 0.5 s, and from 10 to 13 takes 1 s instead of 1.5 s.
            float dt = Mathf.Min(MaxTime, Speed * d);
            mEndTime = mStartTime + dt;

            this.mTargetValue = value;
        }
    }

    public bool DebugMode = false;

    void OnGUI() {
        // The test buttons step the target through the setter, so each press animates.
        if (DebugMode) {
            if (GUI.Button(new Rect(100, 50, 100, 50), "+"))
                this.TargetValue++;
            if (GUI.Button(new Rect(100, 100, 100, 50), "-"))
                this.TargetValue--;
        }

        // Scale from reference units to pixels. Location width, height and font size are scaled by
        // this, while x and y are screen fractions.
        float i = (float)Screen.height / GuiScaleH;

        if (mDisplayValue == mTargetValue) {
            GUIStyle gs = new GUIStyle(Style);
            gs.fontSize = (int)(FontSize * i);
            GUI.Label(new Rect(Location.x * Screen.width, Location.y * Screen.height,
                i * Location.width, i * Location.height),
                this.mTargetValue.ToString(), gs);
        } else {
            // p is the elapsed fraction of the animation, clamped to 0..1. At p=1 the display
            // value reaches the target and the static branch draws.
            float p = Mathf.Clamp01((Time.time - mStartTime) / (mEndTime - mStartTime));
            mDisplayValue = mStartDisplayValue + p * (mTargetValue - mStartDisplayValue);

            // two labels, one will be the bottom int, one will be the top int
            // slowly increasing from 0 to 100 in 1s, bottom will be 0 and 1.0.
            // at 0.1, bottom will be 10 and 0.9, top will be 1, and 0.1.
            float bottomInt = Mathf.Floor(mDisplayValue);
            float topInt = bottomInt + 1;
            float topRemainder = mDisplayValue - bottomInt;

            // make the style an alpha value of fract(d)
            GUIStyle gs = new GUIStyle(Style);
            gs.fontSize = (int)(FontSize * i);
            // The lower number fades out and slides down as the fraction grows. At a display value
            // of 10.25, "10" is drawn at alpha 0.75, shifted down by 0.25*LineHeight*i.
            gs.normal.textColor = new Color(gs.normal.textColor.r, gs.normal.textColor.g, gs.normal.textColor.b, 1.0f - topRemainder);

            Rect r = new Rect(Location.x * Screen.width, Location.y * Screen.height + LineHeight * topRemainder * i,
                Location.width * i, Location.height * i);

            GUI.Label(r, ((int)bottomInt).ToString(), gs);

            gs = new GUIStyle(Style);
            gs.fontSize = (int)(FontSize * i);
            gs.normal.textColor = new Color(gs.normal.textColor.r, gs.normal.textColor.g, gs.normal.textColor.b, topRemainder);

            // The upper number comes in from one line above. At 10.25, "11" is drawn at alpha
            // 0.25, shifted up by 0.75*LineHeight*i.
            r = new Rect(Location.x * Screen.width, Location.y * Screen.height - LineHeight * (1.0f - topRemainder) * i,
                    Location.width * i, Location.height * i);

            GUI.Label(r, ((int)topInt).ToString(), gs);
        }
    }
}
