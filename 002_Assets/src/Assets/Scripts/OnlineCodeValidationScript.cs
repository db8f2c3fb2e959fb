/*
 * Takes a code typed across three fields that upper-case their input, saves the fields and
 * validates the code online. On success the handler sets up OnlineRegisterScript with the code and
 * returns that screen's name.
 */
using UnityEngine;

public class OnlineCodeValidationScript : StartMenuScreen { 
	
	public GuiTextField CodeField1;
	public GuiTextField CodeField2;
	public GuiTextField CodeField3;

	public void Start()
	{
		base.Start ();

		// When the first field reaches MaxLength, focus moves to the control named "code2", so
		// typing flows into the next field.
		CodeField1.Filter = delegate(GuiTextField f, string s) {
			s=s.ToUpper();
			if (s.Length == f.MaxLength)
			{
				GUI.FocusControl("code2");
			}

			return s;
		};

		CodeField2.Filter = delegate(GuiTextField f, string s) {
			s=s.ToUpper();
			if (s.Length == f.MaxLength)
			{
				GUI.FocusControl("code3");
			}
			return s;
		};

		CodeField3.Filter = delegate(GuiTextField f, string s) {
			s=s.ToUpper();
			return s;
		};
	}

	public void PerformValidation()
	{
		CodeField1.SavePrefs ();
		CodeField2.SavePrefs ();
		CodeField3.SavePrefs ();
		// The parts are joined with no separator, so "AB12", "CD34" and "EF56" give
		// "AB12CD34EF56".
		string code = CodeField1.text+ CodeField2.text+ CodeField3.text;
		ValidateCode (code);
	}

	public void ValidateCode(string code)
	{
		WWW www = OnlineInfoManager.Instance.getCodeValidationWww (code, "expansion");

		PerformNetworkScript.Init ("Code Validation", "Validating code...", www, delegate(PerformNetworkScript script, string wtext) {
			// The handler captures the code, so registration gets the same value that was
			// validated.
			OnlineRegisterScript.Init(RegisterMethod.regcode, code, delegate(){});
			return "OnlineRegisterScreen";
		});
		LoadMenu("PerformNetworkScreen");
	}
}
