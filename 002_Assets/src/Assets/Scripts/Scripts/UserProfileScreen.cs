/*
 * Shows the signed-in player's name, avatar and stats on a start-menu screen. Update starts one
 * profile request the first time it runs. DoGetProfile then parses the server's JSON, stores the
 * profile and avatar in OnlineInfoManager, and fills the detail label, or shows an error instead.
 * The remaining methods hand purchase restoring, account management and logout to other screens
 * and services.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.belvaro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityExtensions;

public class UserProfileScreen : StartMenuScreen
{
    public GuiLabel nameLabel;
    public GuiLabel detailLabel;
    public GuiButton syncButton;
    public GuiButton okButton;
    public GuiImage avatarImage;
    public WwwCall getPurchasesCall;
    public WwwCall getProfileCall;
    private WwwRun getProfile;

    /// <summary>
    /// Set before the request is sent, so only one fetch is attempted per screen, even when it
    /// fails.
    /// </summary>
    private bool mHasFetched;
    public GuiButton restorePurchasesBtn;
    private string detailText;

    public new void Start()
    {
        base.Start ();
        this.nameLabel.text = OnlineInfoManager.Instance.PlayerName;
        this.detailLabel.text = "Fetching...";
        // The avatar starts from the stored value and is reloaded once the fetched profile
        // replaces it.
        var avatar = Resources.Load ("avatar/" + OnlineInfoManager.Instance.PlayerAvatar.Value) as Texture2D;
        this.avatarImage.texture = avatar.ToGuiTexture ();
    }

    public new void Update ()
    {
        base.Update ();
        if (this.getProfile == null && !this.mHasFetched)
        {
            GetUserInfo ();
        }
    }

    void GetUserInfo ()
    {
        // A non-null getProfile marks a request still in flight.
        if (this.getProfile != null)
        {
            return;
        }
        mHasFetched = true;
        var vars = new Dictionary<string, string> ();
        vars.Add ("user_name", OnlineInfoManager.Instance.PlayerName);
        this.getProfile = new WwwRun (getProfileCall.Generate (vars));
        this.StartCoroutine (DoGetProfile ());
    }

    IEnumerator DoGetProfile ()
    {
        yield return this.getProfileCall.RunWww (this.getProfile);
        var errorMessage = "Error: ";
        // Only a result of "ok", in any case, updates the profile, and "err" shows the server's
        // message. Any other result, or none at all, leaves the label at "Fetching...".
        if (this.getProfile.IsGood)
        {
            var resp = JsonConvert.DeserializeObject<JObject> (this.getProfile.Text);
            if (resp ["result"] != null)
            {
                if (resp ["result"].ToString ().ToLower () == "ok")
                {
                    try
                    {
                        var profile = new UserProfile (resp ["user_profile"]);

                        var veteranWarning = string.Empty;
                        if (profile.level >= 5)
                        {
                            veteranWarning = "\nYou have reached Level 5 and are now considered a veteran. Losses now count against your wins.";
                        }
                        OnlineInfoManager.Instance.PlayerAvatar.Value = profile.avatar;
                        OnlineInfoManager.Instance.PlayerProfile = profile;
                        // {5:P0} treats winPercentage as a fraction, so 0.42 prints as 42 percent,
                        // rounded to a whole number and formatted for the current culture.
                        this.detailText = string.Format ("LEVEL {0}    {1} / {2} WINS\n\n{3} Total Wins\n{4} Total Games\n{5:P0} Win Percentage\n{6}",
						    profile.level,
						    profile.currentStars,
						    profile.totalStars,
						    profile.wins,
						    profile.totalGames,
						    profile.winPercentage,
						    veteranWarning);
                        this.detailLabel.text = this.detailText;
                        var avatar = Resources.Load ("avatar/" + OnlineInfoManager.Instance.PlayerAvatar.Value) as Texture2D;
                        this.avatarImage.texture = avatar.ToGuiTexture ();
                    }
                    catch (Exception e)
                    {
                        // Any failure while building the profile or updating the screen lands
                        // here, and its message replaces the detail text.
                        QualeniaLogger.LogError (string.Format ("Exception: {0}, {1}", e.Message, e.StackTrace));
                        QualeniaLogger.LogError (string.Format ("Error parsing server response: {0}", resp));
                        this.detailLabel.text = errorMessage + e.Message;
                    }
                    mHasFetched = true;
                    this.getProfile = null;
                    yield break;
                }
                if (resp ["result"].ToString ().ToLower () == "err")
                {
                    errorMessage += resp ["message"].ToString ();
                    this.detailLabel.text = errorMessage;
                }
            }
        }
        else
        {
            this.detailLabel.text = errorMessage + this.getProfile.TextOrError;
        }
        // Clearing the handle lets GetUserInfo start again if called, while mHasFetched keeps
        // Update from calling it.
        this.getProfile = null;
    }

    public void SyncPurchases ()
    {
        var www = new WwwRun (getPurchasesCall.Generate ());
        // The result callback always reports NETWORK_SUCCESS, whatever the server answered.
        PerformNetworkScript.Init ("User profile", "Restoring purchases...", www, this.getPurchasesCall, (result, response) =>
        {
            return PerformNetworkScript.NETWORK_SUCCESS;
        }, true);
        LoadMenu ("PerformNetworkScreen");
    }

    public void ManageAccount ()
    {
        Application.OpenURL (OnlineInfoManager.Instance.getManageAccountUrl ());
    }

    public void Logout ()
    {
        OnlineInfoManager.Instance.Logout ();
        this.Pop (2);
    }
}
