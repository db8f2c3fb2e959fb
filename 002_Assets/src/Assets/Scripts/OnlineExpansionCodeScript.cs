/*
 * Registers an expansion purchase with a code typed across three upper-casing fields. Start reads
 * the header, the "railsPurchase" id and the "package" value from InitArgs for this type and keeps
 * them. The code fields move focus forward as each one fills. ValidateCode sends the purchase id
 * and the code as a regcode registration. On success it marks the package as purchased in
 * Registration.
 */
using System;
using com.belvaro;
using UnityEngine;
using System.Collections;

public class OnlineExpansionCodeScript : StartMenuScreen
{

	public GuiTextField CodeField1;
	public GuiTextField CodeField2;
	public GuiTextField CodeField3;
	public GuiButton RegisterBtn;
	public GuiLabel header;

	private Hashtable mArgs;
	
	public void Start()
	{
		base.Start ();
		// These args are kept for ValidateCode and its handler. Each of "header", "railsPurchase"
		// and "package" must be present: a missing key gives null, and ToString or the unboxing
		// cast on null throws.
		this.mArgs = InitArgs.Get (typeof(OnlineExpansionCodeScript));

		this.header.text = this.mArgs["header"].ToString();
		this.RegisterBtn.text = "Register for " + OnlineInfoManager.Instance.PlayerName;

		CodeField1.Filter = delegate(GuiTextField f, string s) {
			s=s.ToUpper();
			// A full field passes focus to "code2", and the second field passes it on to "code3".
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
		string code = CodeField1.text+ CodeField2.text+ CodeField3.text;
		ValidateCode (code);
	}
	
	public void ValidateCode(string code)
	{
		string purchase = this.mArgs ["railsPurchase"].ToString();
		
		WWW www = OnlineInfoManager.Instance.getRegisterPurchaseWww (purchase, RegisterMethod.regcode, code);
		
		PerformNetworkScript.Init ("Register Purchase", "Validating code...", www, delegate(PerformNetworkScript script, string wtext) {
			// The args are read when the response arrives. The stored value must be a boxed
			// PackageNames, or the cast throws.
			PackageNames type = (PackageNames)this.mArgs["package"];

			Registration.Instance.SetPurchased(type, true);

			return "b:2";
		});
		LoadMenu("PerformNetworkScreen");
	}
}
