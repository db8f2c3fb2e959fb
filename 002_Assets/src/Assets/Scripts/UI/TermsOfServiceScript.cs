/*
 * Terms screen that loads the terms text from resources and ties the submit and browser buttons to
 * the agree checkbox. Submitting sends acceptance with the news opt-in and goes to the online main
 * menu once the reply parses as JSON.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using com.belvaro;

public class TermsOfServiceScript : StartMenuScreen
{
	public TextScroller textScroller;
	public GuiButton submitBtn;
	public GuiButton browserBtn;

	private bool _agreeCheckbox;
	private bool _newsCheckbox = true;
	public bool AgreeCheckbox
	{
		get { return _agreeCheckbox; }
		// Agreeing enables submit and disables the browser button; unticking swaps them back.
		set { 
			_agreeCheckbox = value;
			submitBtn.enabled = _agreeCheckbox;
			browserBtn.enabled = !_agreeCheckbox;
		}
	}
	public bool NewsCheckbox
	{
		get { return _newsCheckbox; }
		set { _newsCheckbox = value; }
	}

	/// <summary>
	/// Hides the base Start with new but still calls it first, then sets both checkboxes before
	/// loading the text.
	/// </summary>
	public new void Start()
	{
		base.Start();
		AgreeCheckbox = false;
		NewsCheckbox = true;
		
		TextAsset mytxtData = (TextAsset)Resources.Load("TermsOfService");
		textScroller.text = mytxtData.ToString();
	}

	public void Browser()
	{
		Application.OpenURL("http://www.publisher.example/terms-of-service/");
	}

	public void Submit()
	{
		SubmitRequest();
	}

	public void SubmitRequest()
	{
		WWW call = OnlineInfoManager.Instance.getSubmitTermsWww(NewsCheckbox);
		PerformNetworkScript.Init("Terms Of Service", "Submitting...", call,
			(script, wtext) =>
			{
				JObject json = JObject.Parse(wtext);
				QualeniaLogger.Log("[SubmitRequest] result = " + json);
				return "p:OnlineMainMenuUI";
			}, false);
		LoadMenu("PerformNetworkScreen");
	}
}
