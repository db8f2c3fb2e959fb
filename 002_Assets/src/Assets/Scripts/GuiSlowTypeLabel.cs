/*
 * Animates a label that types out TargetText at charsPerSec, holds the full text for
 * staticTimeSecs, then starts over. A blinking termination character is appended throughout.
 */
using UnityEngine;

public class GuiSlowTypeLabel : GuiLabel
{
    public string TargetText = "Lorem ipsum dolor sit amet, consectetuer adipiscing elit, sed diam nonummy nibh euismod tincidunt ut " +
        "laoreet dolore magna aliquam erat volutpat. ";

    public float charsPerSec = 10.0f;
    public string termChar = "_";
    public float staticTimeSecs = 10.0f;
    private float mStartTime;

	// Use this for initialization
	void Start ()
    {
        mStartTime = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (TargetText.Length == 0)
        {
            text = string.Empty;
            return;
        }

        float target = TargetText.Length/charsPerSec;
        float period = target + staticTimeSecs;

        // With 20 characters at 10 per second, typing takes 2 s and the cycle repeats every 12 s;
        // at 1 s the first 10 characters show.
        float t = Mathf.Repeat(Time.time - mStartTime, period);
        // The termination character shows for the middle half of each 0.4 s PingPong cycle.
        bool term = Mathf.PingPong(Time.time - mStartTime, 0.2f) >= 0.1f;

        if (t > target)
        {
            text = TargetText + (term ? termChar : string.Empty);
        }
        else
        {
            text = TargetText.Substring(0, (int)((t/target)*TargetText.Length)) + (term ? termChar : string.Empty);
        }
    }
}
