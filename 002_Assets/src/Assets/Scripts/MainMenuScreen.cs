/*
 * Runs the main menu. Start sets the version label, hides quit on mobile, and turns on the
 * first-run and new-package flashes. Each offline mode (campaign, vs AI, pass and play) first
 * checks for an existing save. If a save exists, the shared resumeGameDialog is relabelled and
 * rebound to that mode's Resume and NoSave methods. A Resume method loads the save and, if loading
 * throws, logs the error and falls back to the mode's selection screen. Online play and the store
 * can first go through a login screen, which is told what to open afterwards. Methods prefixed
 * Debug start boards or screens directly.
 */
using System;
using UnityEngine;
using TMPro;
using qualenia;
using com.belvaro;

public partial class MainMenuScreen : ScreenHelper
{
    public TextMeshProUGUI versionLabel;
    public GameObject versionWarning;
    WWW versionWww;
    public GameObject quitButton;

    public WwwCall getProfileCall;
    /// <summary>
    /// Used by RestorePurchases to build the request, and then handed to the network screen
    /// together with the resulting run.
    /// </summary>
    public WwwCall getPurchasesCall;

    public FlashingUIElementScript firstTimeFlash;
    public FlashingUIElementScript newPackageFlash;

    public MessageBoxInputPopup exitConfirmationDialog;
    public MessageBoxInputPopup resumeGameDialog;

    public MsgBoxScriptUI msgBoxUi;

    public void Start()
    {
        base.Start();

        // The warning starts hidden. OnVersionWarningOk hides it again.
        versionWarning.SetActive(false);
        versionLabel.text = "v" + qualenia.diag.QualeniaVersionNumber.Instance.ToString();
        quitButton.gameObject.SetActive(!AppUtils.IsMobile);

        // The default of 1 makes a missing key count as a first run. Writing 0 and saving
        // immediately means the flash appears on the first launch only, unless the stored value is
        // cleared.
        if (PlayerPrefs.GetInt("firsttime", 1) > 0)
        {
            PlayerPrefs.SetInt("firsttime", 0);
            PlayerPrefs.Save();

            firstTimeFlash.enabled = true;
        }

        // The flash is turned on at the first package that is available but not purchased. The
        // break stops the scan because one such package is enough.
        foreach(var kvp in StarRealmsPackageAvailability.IsAvailable)
        {
            if(kvp.Value && !Registration.Instance.IsPurchase(kvp.Key))
            {
                newPackageFlash.enabled = true;
                break;
            }
        }
    }

    public virtual void StartOnline()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        // Logged-in users go straight to the online menu. Otherwise the login screen is configured
        // before loading: SteamLoginScript with a target screen and full login, or
        // OnlineLoginScript with registration off.
        if(OnlineInfoManager.Instance.IsLoggedIn)
        {
            LoadMenu("OnlineMainMenuUI");
        }
        else if(SteamInterface.IsSteamBuild)
        {
            SteamLoginScript.pushScreen = "OnlineMainMenuUI";
            SteamLoginScript.authenticateOnly = false;
            LoadMenu("SteamLoginScreen");
        }
        else
        {
            OnlineLoginScript.registerOnLogin = false;
            LoadMenu("OnlineLoginScreen");
        }
    }

    public void RestorePurchases()
    {
        if (OnlineInfoManager.Instance.IsLoggedIn)
        {
            // Both Generate arguments are null. The run, the call and OnRestoreCompleted go to
            // PerformNetworkScript before its screen is loaded.
            var getPurchasesRun = new WwwRun(getPurchasesCall.Generate((byte[])null, null));

            // call the script and begin
            PerformNetworkScript.Init("User profile", "Restoring purchases...", getPurchasesRun, getPurchasesCall, OnRestoreCompleted, true);
            LoadMenu("PerformNetworkScreen");
        }
        else
        {
            msgBoxUi.Show("To restore purchases from your other devices, log in from Play Online, then select User Profile and then Restore Purchases.");
        }
    }

    public void OpenStorePage()
    {
        if (SteamInterface.IsSteamBuild)
        {
            SteamLoginScript.pushScreen = "StoreScreenUI";
            // The store only needs authentication, unlike StartOnline, which sets this flag to
            // false.
            SteamLoginScript.authenticateOnly = true;
            LoadMenu("SteamLoginScreen");
        }
        else
        {
            LoadMenu("StoreScreenUI");
        }
    }

    public void StartCampaignNoSave()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        // The dialog is hidden here because this method is also the dialog's No handler.
        resumeGameDialog.gameObject.SetActive(false);
        LoadMenu("SelectCampaignChapterMenuUI");
    }
    
    public void ResumeCampaign()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        resumeGameDialog.gameObject.SetActive(false);
        // If loading the saved campaign throws, the error is logged and the player lands on
        // chapter selection instead of the board.
        try
        {
            AppUi.LoadCampaign();
            LoadGameboard();
        }
        catch(Exception ex)
        {
            QualeniaLogger.LogWarning("Error loading campaign game");
            QualeniaLogger.LogException(ex);
            LoadMenu("SelectCampaignChapterMenuUI");
        }
    }

    public void DebugReplayCampaign()
    {
        if (SaveGameManager.Campaign.Exists)
        {
            // Replays the existing campaign save by passing true as the handler's second argument.
            // Nothing happens when no save exists.
            AppUi.SetStartup(
                new BattleboardCampaignHandler(SaveGameManager.Campaign,
                        true));
            LoadGameboard();
        }
    }

    public void DebugReplayVsAi()
    {
        if (SaveGameManager.VsAi.Exists)
        {
            AppUi.SetStartup(
                new BattleboardVsAiHandler(SaveGameManager.VsAi,
                        true));
            LoadGameboard();
        }
    }

    public void StartCampaign()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        if (SaveGameManager.Campaign.Exists)
        {
            // All three modes share this dialog, so its texts and both handlers are reassigned
            // before every show. Otherwise, handlers left from another mode would start or resume
            // the wrong game.
            resumeGameDialog.buttonYesText.text = "yes, resume";
            resumeGameDialog.buttonNoText.text = "do not resume";
            resumeGameDialog.onNoClick = (o,e) => {
                StartCampaignNoSave();
            };
            resumeGameDialog.onYesClick = (o,e) => {
                ResumeCampaign();
            };
            resumeGameDialog.gameObject.SetActive(true);
        }
        else
        {
            LoadMenu("SelectCampaignChapterMenuUI");
        }
    }

    public void DebugCampaign(string level)
    {
        // Starts the named level straight away with an empty string, fresh new-game info and the
        // campaign save manager, skipping the resume check.
        AppUi.SetStartup( new BattleboardCampaignHandler( level, string.Empty,
                    new SinglePlayerNewGameInfo(), SaveGameManager.Campaign ) );
        LoadGameboard();
    }

    public void StartVsAiNoSave()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        resumeGameDialog.gameObject.SetActive(false);
        LoadMenu("SelectAIDifficultyUI");
    }

    public void ResumeVsAi()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        resumeGameDialog.gameObject.SetActive(false);
        // If loading the vs-AI save fails, the player is sent to difficulty selection.
        try
        {
            AppUi.LoadVsAi();
            LoadGameboard();
        }
        catch(Exception ex)
        {
            QualeniaLogger.LogWarning("Error loading vsai games");
            QualeniaLogger.LogException(ex);
            LoadMenu("SelectAIDifficultyUI");
        }

    }

    public void StartVsAi()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        if(SaveGameManager.VsAi.Exists)
        {
            resumeGameDialog.buttonYesText.text = "yes, resume";
            resumeGameDialog.buttonNoText.text = "do not resume";
            resumeGameDialog.onNoClick = (o,e) => {
                StartVsAiNoSave();
            };
            resumeGameDialog.onYesClick = (o,e) => {
                ResumeVsAi();
            };
            resumeGameDialog.gameObject.SetActive(true);
        }
        else
        {
            LoadMenu("SelectAIDifficultyUI");
        }
    }

    public void StartPassPlayNoSave()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        resumeGameDialog.gameObject.SetActive(false);
        LoadMenu("PassAndPlayScreenUI");
    }

    public void ResumePassPlay()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        resumeGameDialog.gameObject.SetActive(false);

        // If loading the pass-and-play save fails, the player is sent to the pass and play setup
        // screen.
        try
        {
            AppUi.LoadPassPlay();
            LoadGameboard();
        }
        catch(Exception ex)
        {
            QualeniaLogger.LogWarning("Error loading passplay games");
            QualeniaLogger.LogException(ex);
            LoadMenu("PassAndPlayScreenUI");
        }
    }

    public void StartPassPlay()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);

        // Pass and play needs MainPackage. Without it, the player goes to the purchase screen and
        // the save check is skipped.
        if (Registration.Instance.IsPurchase(PackageNames.MainPackage))
        {
            if (SaveGameManager.PassPlay.Exists)
            {
                resumeGameDialog.buttonYesText.text = "yes, resume";
                resumeGameDialog.buttonNoText.text = "do not resume";
                resumeGameDialog.onNoClick = (o,e) => {
                    StartPassPlayNoSave();
                };
                resumeGameDialog.onYesClick = (o,e) => {
                    ResumePassPlay();
                };
                resumeGameDialog.gameObject.SetActive(true);
            }
            else
            {
                LoadMenu("PassAndPlayScreenUI");
            }
        }
        else
        {
            LoadMenu("BuyMainPackageScreen");
        }
    }

    public void SetServer(string server)
    {
        // Wrapping the string in Some marks the override as present for OnlineInfoManager.
        OnlineInfoManager.ServerOverride = qualenia.Functional.Option.Some<string>(server);
    }

    void OnVersionWarningOk()
    {
        versionWarning.SetActive(false);
    }

    public void DebugUnacquireAvatars(string avatar)
    {
        // lets find that avatar if it exists, remove it and re-award arena ranked gains
        OnlineInfoManager.Instance.UnacquireAvatar(avatar);
        OnlineInfoManager.Instance.AwardAvatars();
    }

    public void DebugGoToArenaRewardsScreen(string rewards)
    {
        // Setup receives the rewards string before the screen is pushed.
        VaultAnimController.Setup(rewards);
        Bridge.navManager.PushScreen("VaultRewardScreen");
    }

    public void ExitClick()
    {
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
        // Both handlers are reassigned on every click. No hides the dialog and Yes calls Quit.
        exitConfirmationDialog.onNoClick = (o,e) => {
            exitConfirmationDialog.gameObject.SetActive(false);
        };
        exitConfirmationDialog.onYesClick = (o,e) => {
            Quit();
        };
        exitConfirmationDialog.gameObject.SetActive(true);

    }
}
