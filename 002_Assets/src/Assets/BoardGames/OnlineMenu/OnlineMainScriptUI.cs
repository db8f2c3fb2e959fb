/*
 * Runs the online lobby screen. On start it reads the launch arguments stored by InitNextGame or
 * InitLoadGame. It then runs a cancellable coroutine that fetches the player's activity, copies
 * profile values into the shared OnlineInfoManager, and fills a fixed set of row widgets one page
 * at a time. A successful fetch can instead open a game directly: either the first game where it
 * is the player's turn, or the game with the requested id. Each of those requests is used up after
 * one refresh. Popups for ended games, pending challenges and queue searches pass their requests
 * to PerformNetworkScript and then load PerformNetworkScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using qualenia.Functional;
using com.belvaro;
using com.belvaro.rtnetwork;

public class OnlineMainScriptUI : ScreenHelper
{
    public TextMeshProUGUI waitLabel;
    public GameObject nextBtn;
    public GameObject prevBtn;
    public TextMeshProUGUI profileName;
    public TextMeshProUGUI profileStats;
    public RawImage avatarImage;

    public WwwCall listGamesCall;
    public WwwCall listActivityCall;
    public WwwCall gameMovesCall;
    public WwwCall cancelChallengeCall;
    public WwwCall leaveQueueCall;

    /// <summary>
    /// Index into mGameList of the game shown in the top row. It moves in steps of rows.Length.
    /// </summary>
    int mScrollIdx = 0;
    GameList mGameList = new GameList();

    public LobbyButtonUI[] rows;
    public FlashingUIElementScript flashNewGameBtn;
    public FlashingUIElementScript flashRaidBtn;

    /// <summary>
    /// Stores arguments that Start reads on the next lobby load. After the list arrives, the first
    /// game where it is the player's turn is opened instead of the list.
    /// </summary>
    public static void InitNextGame()
    {
        InitArgs.Set(typeof(OnlineMainScriptUI), new Hashtable {
            { "nextGameMode", true },
            { "loadGameId", -1 }
        });
    }

    /// <summary>
    /// Stores a game id for Start to read. SetupGameList acts on it only when it is greater than
    /// zero.
    /// </summary>
    public static void InitLoadGame(int gid)
    {
        InitArgs.Set(typeof(OnlineMainScriptUI), new Hashtable {
            { "nextGameMode", false },
            { "loadGameId", gid }
        });
    }

    private bool mNextGameMode = false;
    private int mLoadGameId = -1;

    /// <summary>
    /// Handle to the running refresh. It is cancelled on pause and on back, so a late response
    /// cannot update a screen that is no longer in use.
    /// </summary>
    private CancellableCoroutine mListRoutine = null;
    public void Start()
    {
        base.Start();

        Texture2D texture = Resources.Load("avatar/" + OnlineInfoManager.Instance.PlayerAvatar.Value) as Texture2D;
        avatarImage.texture = texture;

        // These defaults apply when no arguments were set, which means the lobby shows the list
        // normally.
        var initArgs = InitArgs.Get(typeof(OnlineMainScriptUI), true, new Hashtable {
            { "nextGameMode", false },
            { "loadGameId", -1 }
        });
        mNextGameMode = Convert.ToBoolean(initArgs["nextGameMode"]);
        mLoadGameId = Convert.ToInt32(initArgs["loadGameId"]);

        RefreshList();
    }

    public void FlashRaidRadar()
    {
        flashRaidBtn.enabled = true;
    }

    /// <summary>
    /// Pausing cancels any refresh in progress. Resuming starts a new refresh, so the list reflects
    /// changes made while the app was in the background.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        mListRoutine = CancellableCoroutine.Cancel(mListRoutine);
        if (!paused)
        {
            RefreshList();
        }
    }

    public override void GoBack()
    {
        mListRoutine = CancellableCoroutine.Cancel(mListRoutine);
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);
        Bridge.navManager.PopScreen();
    }

    public void RefreshList()
    {
        SetWaitLabel("Refreshing...");
        mListRoutine = CancellableCoroutine.Start(mListRoutine, this, DoRefreshCall);
    }

    /// <summary>
    /// Turns the request outcome into an Exceptional. A cancelled request fails with "Cancelled", a
    /// failed request fails with the stripped error text, and a good request carries the body text.
    /// </summary>
    static Exceptional<string> GetRunText(WwwRun run)
    {
        return run.IsCanceled
                ? Exceptional.Raise<string>("Cancelled")
                : !run.IsGood
                    ? Exceptional.Raise<string>(WwwRun.StripError(run.Error))
                    : Exceptional.With(run.Text);
    }

    /// <summary>
    /// Wraps deserialization, so malformed JSON becomes a failed Exceptional instead of an
    /// exception thrown out of the coroutine.
    /// </summary>
    static Exceptional<ListActivityResult> ParseResult(string text)
    {
        return Exceptional.From(() => JsonConvert.DeserializeObject<ListActivityResult>(text));
    }

    public IEnumerator DoRefreshCall(CancellableCoroutine r)
    {
        // Waits for the singleton to exist, because the request result is written into its profile
        // fields.
        while (OnlineInfoManager.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }

        WwwRun run = new WwwRun(listActivityCall.Generate());
        yield return StartCoroutine(listActivityCall.RunWww(run));

        // A refresh cancelled while its request was in flight drops the response, so stale data
        // does not overwrite the screen.
        if (r.IsCancelled)
        {
            yield break;
        }

        Exceptional<string> textParseResult = GetRunText(run);
        // Chains parsing onto the text and keeps both the typed result and the raw text, because
        // the raw text is parsed again as a JObject to build the GameList. On failure, the label
        // shows the server's own text if the response starts with "ex" (any case), otherwise a
        // generic outage message, and the exception is saved to telemetry.
        textParseResult
            .SelectMany(ParseResult, (text, rr) => new { parsed = rr, text = text })
            .MatchAction(m => {
                var activity = m.parsed;
                // Players who have not accepted the terms are sent to that screen, and the list is
                // never shown.
                if (!activity.acceptedterms)
                {
                    PopAndPush("TermsOfServiceScreen");
                    return;
                }
                OnlineInfoManager.Instance.PlayerAvatar.Value = activity.avatar;
                OnlineInfoManager.Instance.PlayerProfile.avatar = activity.avatar;
                OnlineInfoManager.Instance.PlayerProfile.level = activity.level;
                OnlineInfoManager.Instance.PlayerProfile.currentStars = activity.rankstars;
                OnlineInfoManager.Instance.PlayerProfile.totalStars = activity.ranktotalstars;
                OnlineInfoManager.Instance.PlayerProfile.arenaTrophyStars = activity.arenatrophystars;
                if (activity.hasfreearena)
                {
                    FlashRaidRadar();
                }

                Texture2D texture = Resources.Load("avatar/" + OnlineInfoManager.Instance.PlayerAvatar.Value) as Texture2D;
                avatarImage.texture = texture;

                SetupGameList(new GameList(JObject.Parse(m.text)));

            }, ex => { SetWaitLabel(run.Text != null && run.Text.Length >= 2 && run.Text.Substring(0, 2).ToLower() == "ex" ? run.TextOrError : "Servers are currently down. Don't worry, they'll be back up soon!"); SrTelemetry.Instance.SaveException(ex, "OnlineMainScriptUI.DoRefreshCall"); });
    }

    /// <summary>
    /// Clears every row and hides both paging buttons, so only the message is visible while loading
    /// or after an error.
    /// </summary>
    void SetWaitLabel(string text)
    {
        waitLabel.text = text;
        waitLabel.enabled = true;
        for (int i = 0; i != rows.Length; ++i)
        {
            rows[i].gameItem = null;
        }
        nextBtn.SetActive(false);
        prevBtn.SetActive(false);
    }

    /// <summary>
    /// Called after each refresh and again on every scroll with the same list. The auto-open checks
    /// only act once, because each flag is reset when it is used.
    /// </summary>
    void SetupGameList(GameList l)
    {
        QualeniaLogger.Log("SetupGameList");
        //update gameList...
        mGameList = l;
        if (mNextGameMode)
        {
            mNextGameMode = false;
            // Example: for a list of [waiting, my turn, my turn], index 1 opens and the list is
            // not displayed.
            for (int i = 0; i < mGameList.Count; ++i)
            {
                if (mGameList[i].IsMyTurn)
                {
                    UnityGameStateInitializer.StartOnlineGame(mGameList[i], gameMovesCall);
                    return;
                }
            }
        }

        // The id is cleared even when no game matches, so later refreshes and scrolls show the
        // list.
        if (mLoadGameId > 0)
        {
            for (int i = 0; i < mGameList.Count; ++i)
            {
                if (mGameList[i].GameId == mLoadGameId)
                {
                    mLoadGameId = -1;
                    UnityGameStateInitializer.StartOnlineGame(mGameList[i], gameMovesCall);
                    return;
                }
            }

            mLoadGameId = -1;
        }

        waitLabel.enabled = false;
        for (int i = 0; i != rows.Length; ++i)
        {
            // Example: with 4 rows, mScrollIdx 4 and 6 games, the rows show games 4 and 5 and the
            // last two rows are empty. Next is hidden because 8 < 6 is false, and Prev is shown.
            int idx = i + mScrollIdx;
            MenuGameItem gameItem = (idx >= mGameList.Count) ? null : mGameList[idx];
            rows[i].gameItem = gameItem;
        }
        if (OnlineInfoManager.Instance.PlayerProfile != null)
        {
            profileStats.text = String.Format("Level {0}  {1}/{2} WINS - {3} STARS", OnlineInfoManager.Instance.PlayerProfile.level, OnlineInfoManager.Instance.PlayerProfile.currentStars, OnlineInfoManager.Instance.PlayerProfile.totalStars, OnlineInfoManager.Instance.PlayerProfile.arenaTrophyStars);
        }
        profileName.text = String.Format("<color=#e4cc00>{0}</color>", OnlineInfoManager.Instance.PlayerName);
        nextBtn.SetActive((mScrollIdx + rows.Length) < mGameList.Count);
        prevBtn.SetActive((mScrollIdx > 0));
        // The New Game button flashes only when the player has no games at all.
        flashNewGameBtn.enabled = (mGameList.Count == 0);
    }

    /// <summary>
    /// Neither scroll method clamps the index. They rely on nextBtn and prevBtn being active only
    /// when a page exists in that direction.
    /// </summary>
    public void ScrollNext()
    {
        mScrollIdx += rows.Length;
        SetupGameList(mGameList);
    }

    public void ScrollPrev()
    {
        mScrollIdx -= rows.Length;
        SetupGameList(mGameList);
    }

    public void StartGame()
    {
        LoadMenu("OnlineStartGameMenuUI");
    }

    public void ChangePassword()
    {
        LoadMenu("OnlineChangePasswordScreen");
    }

    /// <summary>
    /// Runs three Exceptional steps: extract the result message, AES-decrypt it with the network
    /// key salted by the game id, then parse the move list. On success it installs the board
    /// handler and returns the scene name "gameboard2". If the handler constructor throws, it
    /// returns "m:Incompatible game version". A failure in any step returns "m:" plus the error
    /// message, after logging any inner exception.
    /// </summary>
    internal static string performStartGame(int gameId, bool replayAll, JObject encObj, GameState startState)
    {
            var decryptheader = NetworkHelpers.GetResultMessage((encObj).ToString());
            var decrypt = decryptheader.SelectMany(enc => NetworkHelpers.DecryptAes(enc, SrConfig.networkKey.Salt(gameId)));
            var result = decrypt.SelectMany(NetworkHelpers.ParseJson<SrNetworkListMovesFullReturn>);
            return result.Match<string>(r => {
                try
                {
                    AppUi.SetStartup(new BattleboardOnlineHandler(new GameItem(r), r.moves, replayAll, startState));
                    return "gameboard2";
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                    return "m:Incompatible game version";
                }
            }, ex => {
                if (ex.InnerException != null)
                {
                    QualeniaLogger.LogException(ex.InnerException);
                }
                return "m:" + ex.Message;
            });
    }

    void ShowScenarioLoading()
    {
        scenarioLoadingMessage.SetActive(true);
    }

    void ShowScenarioLoadError(string message)
    {
        scenarioLoadingMessage.SetActive(false);
        scenarioLoadErrorBox.SetActive(true);
        scenarioLoadErrorText.text = message;
    }

    public void CloseScenarioLoadErrorBox()
    {
        scenarioLoadErrorBox.SetActive(false);
    }

    public GameObject PromptEndedGameMsgBox;
    public TextMeshProUGUI PromptEndedGameLabel;
    MenuGameItem mEndedGameItem = null;

    public GameObject CancelPopupMsgBox;
    public TextMeshProUGUI CancelPopupLabel;

    public Button CancelButton;
    public TextMeshProUGUI CancelButtonLabel;
    MenuGameItem cancelPopupItem = null;

    public WwwCall addFriendCall;

    public GameObject scenarioLoadingMessage;
    public GameObject scenarioLoadErrorBox;
    public TextMeshProUGUI scenarioLoadErrorText;

    /// <summary>
    /// Stores the item that the EndedGame_* methods and AddFriend act on, so this must run before
    /// them.
    /// </summary>
    public void PromptEndedGame(MenuGameItem it)
    {
        mEndedGameItem = it;
        PromptEndedGameMsgBox.SetActive(true);
        PromptEndedGameLabel.text = "Your game with <color=#B0B6FF>"+it.otherPlayer+"</color> has ended.";
    }

    public void GoChallengeScreen(MenuGameItem it)
    {
        InitArgs.Set(typeof(OnlineAcceptChallengeScreenUI), new Hashtable() {
            { "game", it }
        });
        LoadMenu("OnlineAcceptChallengeScreenUI");
    }

    /// <summary>
    /// Replay and ReplayAll differ only in the replayAll flag passed to StartOnlineGame.
    /// </summary>
    public void EndedGame_Replay()
    {
        UnityGameStateInitializer.StartOnlineGame(mEndedGameItem, gameMovesCall, false);
        EndedGame_Close();
    }

    public void EndedGame_ReplayAll()
    {
        UnityGameStateInitializer.StartOnlineGame(mEndedGameItem, gameMovesCall, true);
        EndedGame_Close();
    }

    public void EndedGame_Rechallenge()
    {
        OnlineStartChallengeScreenUI.SetChallenged(mEndedGameItem.otherPlayer);
        LoadMenu("OnlineStartChallengeScreenUI");
    }

    public void EndedGame_Close()
    {
        PromptEndedGameMsgBox.SetActive(false);
    }

    public void Open_Leaderboard()
    {
        LoadMenu("LeaderboardScreenUxml");
    }
    
    /// <summary>
    /// Steam builds pass through the Steam login screen in authenticate-only mode, with
    /// LeaguesScreen queued as the next screen.
    /// </summary>
    public void Open_Leagues()
    {
        if (SteamInterface.IsSteamBuild)
        {
            SteamLoginScript.pushScreen = "LeaguesScreen";
            SteamLoginScript.authenticateOnly = true;
            LoadMenu("SteamLoginScreen");
        }
        else
        {
            LoadMenu("LeaguesScreen");
        }
    }

    /// <summary>
    /// Stores the item that LeaveQueue and CancelChallenge read. Old listeners are removed first so
    /// that repeated openings do not stack handlers, and the new closure captures isChallenge to
    /// pick the action.
    /// </summary>
    public void ShowCancelPopup(MenuGameItem it, bool isChallenge)
    {
        cancelPopupItem = it;
        CancelPopupMsgBox.SetActive(true);
        CancelPopupLabel.text = isChallenge ? "This challenge has not yet started." : "Still searching for opponent.";
        CancelButtonLabel.text = isChallenge ? "Cancel\nChallenge" : "Cancel\nSearch";
        CancelButton.onClick.RemoveAllListeners();
        CancelButton.onClick.AddListener(() => {
            if (isChallenge)
                CancelChallenge();
            else
                LeaveQueue();
        });
    }

    public void CancelPopupClose()
    {
        CancelPopupMsgBox.SetActive(false);
    }

    /// <summary>
    /// Sends the QueueId of the popup item, whereas CancelChallenge sends its GameId. Each handler
    /// returns the fixed "b:1" whatever the response text.
    /// </summary>
    public void LeaveQueue()
    {
        WWWForm dt = new WWWForm();
        dt.AddField("queueid", cancelPopupItem.QueueId.ToString());
        var run = new WwwRun(leaveQueueCall.Generate(dt.data));
        PerformNetworkScript.Init("Cancel Search", "Leaving queue...", run, leaveQueueCall,
            (script, wtext) =>
            {
                return "b:1";
            }, doCacheMiss: true);
        LoadMenu("PerformNetworkScreen");
    }

    public void CancelChallenge()
    {
        WWWForm dt = new WWWForm();
        dt.AddField("challengeid", cancelPopupItem.GameId.ToString());
        var run = new WwwRun(cancelChallengeCall.Generate(dt.data));
        PerformNetworkScript.Init("Cancel Challenge", "Canceling challenge...", run, cancelChallengeCall,
            (script, wtext) =>
            {
                return "b:1";
            }, doCacheMiss: true);
        LoadMenu("PerformNetworkScreen");
    }

    public void AddFriend()
    {
        var friend = mEndedGameItem.otherPlayer;
        WwwCall call = addFriendCall;
        WWWForm dt = new WWWForm();
        dt.AddField("friendname", friend);
        var run = new WwwRun(call.Generate(dt.data));
        PerformNetworkScript.Init("Add Favorite", "Adding " + friend + " to Favorites", run, call,
            (script, wtext) =>
            {
                return "b:1";
            }, doCacheMiss: true);
        LoadMenu("PerformNetworkScreen");
    }
}
