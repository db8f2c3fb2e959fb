/*
 * Watches pages loaded by the UXML browser and, when the response carries a navigatetoscreen
 * header, calls ScreenSetup with the screen name and optional parameters. It then pushes that
 * screen, replacing the current one if popcurrentscreen parses as true. Subclasses override
 * ScreenSetup to prepare the target screen.
 */
using System;
using UnityEngine;
using System.Collections;
using qualenia.uxml;
using com.belvaro;

public class UxmlHeaderHandler : MonoBehaviour 
{
	public UxmlBrowser browser;
	public UiScreen screen;
	private void Awake()
	{
		browser.WwwLoaded += (www) =>
		{
			HandleHeader(www);
		};
	}
	protected void HandleHeader(WWW www)
	{
		var responseHeaders = www.responseHeaders;
		if(responseHeaders.ContainsKey("navigatetoscreen"))
		{
			var screenName = responseHeaders["navigatetoscreen"];
			var screenParams = string.Empty;
			// If the parameters header is absent, TryGetValue leaves screenParams null, not empty.
			responseHeaders.TryGetValue("navigatetoscreenparameters", out screenParams);
			ScreenSetup(screenName, screenParams);

            // Hack for Star Realms because this wasn't built with pushing screens instead
            //  of using a stack to navigate between screens. 
            var popStr = "false";
            responseHeaders.TryGetValue("popcurrentscreen", out popStr);
            var pop = false;
            // A missing or unparsable value leaves pop false, so the screen is pushed on top.
            Boolean.TryParse(popStr, out pop);
            if (pop)
            {
                screen.navManager.PopAndPushScreen(screenName, new Hashtable());
            }
            else
            {
                screen.navManager.PushScreen(screenName);
            }
		}

    }
	protected virtual void ScreenSetup(string screenName, string parameters)
	{

	}
}
