/*
 * Shows the saved difficulty on a button: Start reads a preference that defaults to normal,
 * applies the matching skin and text, then broadcasts DifficultyChanged through the parent's
 * hierarchy.
 */
using UnityEngine;

public class SelectDifficultyButton : GuiButton
{
	public GUISkin normalSkin;
	public GUISkin hardSkin;
	public string normalText;
	public string hardText;

	private BoolPrefBackedVar mNormalMode = new BoolPrefBackedVar(
		"difficulty.normal",
		true);

	public bool normalMode
	{
		get
		{
			return mNormalMode.Value;
		}
		set
		{
			mNormalMode.Value = value;
			PlayerPrefs.Save();
		}
	}

	public void Start()
	{
		if (normalMode)
		{
			skin = normalSkin;
			text = normalText;
		}
		else
		{
			skin = hardSkin;
			text = hardText;
		}

		transform.parent.gameObject.BroadcastMessage("DifficultyChanged");
	}

	protected override void HandleButtonClick ()
	{
	}
}
