/*
 * Signs in through Steam when the screen starts, running one of two coroutines chosen by the
 * static authenticateOnly. SteamAuthenticate asks Steam for an auth session ticket, waits for the
 * callback that records the result, and on success replaces this screen with pushScreen. Login
 * gets a ticket, hex-encodes it and posts it with the Steam ID, leaving the reply to
 * ConnectionComplete. Both skip Steam when DEBUG_DirectLogin is non-empty.
 */
using UnityEngine;
using System.Collections;
using System;
using Steamworks;
using com.belvaro;

public class SteamLoginScript : StartMenuScreen {
    public GuiLabel statusText;

    public static string pushScreen = "OnlineMainMenuUI";
    /// <summary>
    /// Static fields, so their values are shared by all instances and last between loads of this
    /// screen.
    /// </summary>
    public static bool authenticateOnly = true;

    /// <summary>
    /// Set by OnGetAuthSessionTicketResponse and polled by SteamAuthenticate.
    /// </summary>
    EResult mGetAuthSessionTicketResult;
    bool mGetAuthSessionTicketIsDone;

    private void Start()
    {
        statusText.text = "Authenticating with Steam...";
        StartCoroutine(authenticateOnly ? SteamAuthenticate() : Login());
    }

    private Callback<GetAuthSessionTicketResponse_t> mAuthSessionCallback;
        
    void OnGetAuthSessionTicketResponse(GetAuthSessionTicketResponse_t pCallback)
    {
        mGetAuthSessionTicketIsDone = true;
        mGetAuthSessionTicketResult = pCallback.m_eResult;

        QualeniaLogger.Log("OnGetAuthSessionTicketResponse() call " + mGetAuthSessionTicketResult.ToString());
    }

    IEnumerator SteamAuthenticate()
    {
        // bypass steam when not playing on steam
        if (string.IsNullOrEmpty(DEBUG_DirectLogin))
        {
            if (!SteamManager.Initialized)
            {
                statusText.text = "Error: Steam not initialized";
                yield break;
            }

            // Registered before the request and kept in a field so it stays referenced while the
            // coroutine waits.
            mAuthSessionCallback = Callback<GetAuthSessionTicketResponse_t>.Create(OnGetAuthSessionTicketResponse);

            for (int i = 0; i < 10; i++)
            {
                yield return new WaitForSeconds(1);
            }

            byte[] ticket = new byte[1024];
            // Cleared right before the request, so only the response to this request ends the wait
            // below.
            mGetAuthSessionTicketIsDone = false;
            uint ticketSize;
            QualeniaLogger.Log("GetAuthSessionTicket() call");
            HAuthTicket hTicket = SteamUser.GetAuthSessionTicket(ticket, 1024, out ticketSize);

            while (!mGetAuthSessionTicketIsDone)
            {
                yield return null;
            }

            // Any result other than OK is shown in the status text and the screen stays.
            if (mGetAuthSessionTicketResult != EResult.k_EResultOK)
            {
                statusText.text = "Steam authentication: " + mGetAuthSessionTicketResult.ToString();
                yield break;
            }
        }

        // Also reached directly when Steam is bypassed.
        PopAndPush(SteamLoginScript.pushScreen);
    }

    string DEBUG_DirectLogin;

    IEnumerator Login()
    {
        // bypass steam when not playing on steam
        if (string.IsNullOrEmpty(DEBUG_DirectLogin))
        {
            if (!SteamManager.Initialized)
            {
                statusText.text = "Error: Steam not initialized";
                yield break;
            }

            var authTicket = new byte[1024];
            uint size;
            // No callback is awaited here; the ticket bytes are used at once.
            var authHandle = SteamUser.GetAuthSessionTicket(authTicket, authTicket.Length, out size);
            // just convert the bytes that are there
            var authHex = string.Empty;
            // Only the first size bytes count, two uppercase hex digits each: bytes 10 and 255
            // give 0AFF.
            for (int i = 0; i < size; i++)
                authHex += authTicket[i].ToString("x2").ToUpper();
			var url = OnlineInfoManager.NEWSERV_CONNECT_STRING + "/Steam/Authenticate";
			WWWForm form = new WWWForm();
			var steamId = Steamworks.SteamUser.GetSteamID().ToString();
			Debug.Log("Proceeding with login using steamid" + steamId);
			form.AddField("insteamid", steamId);
			form.AddField("ticket", authHex);
			WWW www = new WWW(url, form);
			yield return new WaitForSeconds(1);
			// The nickname is only logged.
			string longInfo = Steamworks.SteamUser.GetPlayerNickname(Steamworks.SteamUser.GetSteamID());
			Debug.Log("Got steam longInfo" + longInfo);
			PerformNetworkScript.Init(
				"Steam Account",
				"Authenticating",
				www,
				(script, wtext) =>
				{
					return ConnectionComplete(script, wtext);
				},
				false);
			LoadMenu("PerformNetworkScreen");
        }
        else
        {
			// Without Steam, a form goes to the plain Authenticate endpoint instead.
			var url = OnlineInfoManager.NEWSERV_CONNECT_STRING + "/Authenticate";
			WWWForm form = new WWWForm();
			form.AddField("username", "tester@example.com");
			form.AddField("password", "<password>");
			WWW www = new WWW(url, form);
			yield return new WaitForSeconds(1);
			PerformNetworkScript.Init(
				"Steam Account",
				"Authenticating",
				www,
				(script, wtext) =>
				{
					return ConnectionComplete(script, wtext);
				},
				false);
			LoadMenu("PerformNetworkScreen");
		}
        yield break;
    }

}
