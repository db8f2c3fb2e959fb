/*
 * Drives the online challenge screen: it sends a challenge for the name in the player field and
 * keeps a favorites list fetched from the server. Start copies any pending rematch name into the
 * field and starts the friends fetch. FetchFriendsList fills friendsList, and
 * FetchAndDisplayFriends then redraws the visible rows and re-checks the add button. Adding or
 * removing a favorite posts a form in a coroutine and then fetches the list again. The flags
 * addingFriend, errorAddingFriend and friendsListPopulated are shared state that
 * SetAddFriendBtnInteractable reads to decide whether the add button can be pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Qualenia.Object;

public class OnlineStartChallengeScreenUI : ScreenHelper
{
    public InputField playerField;
    public SelectedExpansionsScriptUI selexp;
    public WwwCall startChallengeCall;
    public WwwCall friendsListCall;
    public WwwCall addFriendCall;
    public WwwCall removeFriendCall;
    public GameObject friendsListPopup;
    public Button addFriendBtn;
    public TextMeshProUGUI addFriendError;
    public MessageBoxInputPopup addFriendPopup;
    public MessageBoxInputPopup removeFriendPopup;

    //Because of serializing this needs to be here, not in gameState
    [Serializable]
    public class FriendsListItem
    {
        public string playerName;
        public int playerId;
        public int wins;
        public int losses;
        public int level;
        /// <summary>
        /// The constructor always overwrites this, so the default only holds when an instance is
        /// made without running the constructor.
        /// </summary>
        public string avatar = "Scout";

        public FriendsListItem(string plName, int pid, int w, int l, int lvl, string ava)
        {
            playerName = plName;
            playerId = pid;
            wins = w;
            losses = l;
            level = lvl;
            avatar = ava;
        }

        /// <summary>
        /// Wins and losses joined by a dash, e.g. 7 wins and 3 losses give "7-3".
        /// </summary>
        public string record { get { return string.Format("{0}-{1}", wins, losses); } }
    }

    /// <summary>
    /// FetchFriendsList clears and refills this list, and SetFriendsListUI sorts it by name before
    /// drawing.
    /// </summary>
    public List<FriendsListItem> friendsList;
    /// <summary>
    /// These are a fixed number of display rows; friendsListStartIdx is the index in friendsList of
    /// the friend shown in the first row.
    /// </summary>
    public List<FriendsListItemUI> friendsListUIItems;
    public int friendsListStartIdx;
    public Button scrollUpBtn;
    public Button scrollDownBtn;
    /// <summary>
    /// True only while an add request is in flight, so the button stays disabled until the reply
    /// arrives.
    /// </summary>
    bool addingFriend = false;
    /// <summary>
    /// Stays true until ClearAddFriendError runs, so after a failed add the button stays disabled
    /// until the user edits the name or a removal completes.
    /// </summary>
    bool errorAddingFriend = false;
    /// <summary>
    /// Set only after a reply has been parsed without error; until then the add button stays
    /// disabled and opening the popup retries the fetch.
    /// </summary>
    bool friendsListPopulated = false;
    public GameObject retrievingMessage;
    public Color errorColor;
    public Color successColor;


    public override void Start()
    {
        base.Start();

        // This runs before the listener below is attached, so setting the text here does not clear
        // rematchPlayerName.
        playerField.text = rematchPlayerName;
        friendsListPopulated = false;
        StartCoroutine(FetchAndDisplayFriends());

        // Every edit clears the sticky add error first, so that errorAddingFriend no longer blocks
        // the button when it is re-evaluated.
        playerField.onValueChanged.AddListener(v =>
        {
            ClearAddFriendError();
            SetAddFriendBtnInteractable();

            //User has changed their input after setting it to be a rematch
            rematchPlayerName = string.Empty;
        });
    }

    public override void Update()
    {
        base.Update();
    }


    public void ClearAddFriendError()
    {
        addFriendError.text = string.Empty;
        errorAddingFriend = false;
    }

    public void SetAddFriendSuccess(string message)
    {
        addFriendError.color = successColor;
        addFriendError.text = message;
    }

    public void SetAddFriendError(string message)
    {
        addFriendError.color = errorColor;
        addFriendError.text = message;
        errorAddingFriend = true;
    }

    /// <summary>
    /// Pass false to re-check the button without showing a message. For example, the refresh after
    /// a successful add passes false, so "Player added to favorites!" stays visible while the
    /// button is disabled because the name is now in the list.
    /// </summary>
    public void SetAddFriendBtnInteractable(bool setError = true)
    {
        bool interactable = true;

        //Name field is empty
        if (string.IsNullOrEmpty(playerField.text))
            interactable = false;

        //Friends list is not done retrieving
        if (!friendsListPopulated)
            interactable = false;

        //Adding friend (probably wont hit, cuz user wont be able to click it)
        if (addingFriend)
            interactable = false;

        //Previous add friend command resulted in an error
        if (errorAddingFriend)
            interactable = false;

        //Is already in your friendslist
        if (friendsListPopulated)
        {
            if (friendsList.Count > 0)
            {
                // Exact, case-sensitive match on the name.
                if (friendsList.Where(pl => pl.playerName == playerField.text).Count() > 0)
                {
                    interactable = false;

                    if (setError)
                        SetAddFriendError("Player already added to Favorites");
                }
            }
        }

        this.addFriendBtn.interactable = interactable;
    }

    /// <summary>
    /// Static so the value survives between instances of this screen; SetChallenged has to run
    /// before Start for the name to appear in the field.
    /// </summary>
    static public string rematchPlayerName;
    static public void SetChallenged(string name)
    {
        rematchPlayerName = name;
    }

    public void StartChallenge(bool realtime)
    {
        //play click sound
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);

        string player = playerField.text;

        Dictionary<string, object> mmdata = new Dictionary<string, object>();
        // The selected expansions are sent as a JSON string in the mmdata form field.
        mmdata.Add("expansions", selexp.GetSelectedExpansions().ExpansionsArray);

        string matchmakingData = mmdata.SerializeJson();

        WwwCall call = startChallengeCall;
        var data = new WWWForm();
        data.AddField("opponent", player);
        data.AddField("mmdata", matchmakingData);
        data.AddField("playerdata", "playerdata");
        // "rt" requests a realtime match, and any other choice sends "async".
        data.AddField("timing", realtime ? "rt" : "async");

        WwwRun wwwRunner = new WwwRun(call.Generate(data.data));

        // Init has to run before LoadMenu because PerformNetworkScreen reads these static settings
        // in its Start. Returning "b:2" makes it pop two screens on an ok reply.
        PerformNetworkScript.Init("Start Challenge", "Challenging " + player, wwwRunner, call, (script, wtext) =>
        {
            return "b:2";
        }, true);

        LoadMenu("PerformNetworkScreen");
    }

    public void ShowFriendsList()
    {
        //play click sound
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);
        friendsListPopup.SetActive(true);
        // Retries only when an earlier fetch did not populate the list.
        if (!friendsListPopulated)
            StartCoroutine(FetchAndDisplayFriends());
    }

    public void HideFriendsList()
    {
        //play click sound
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);
        friendsListPopup.SetActive(false);
    }

    public IEnumerator FetchFriendsList()
    {
        // The reply must be JSON with result "ok" and a friendlist array whose entries have name,
        // friendid, level, gameswon, gameslost and avatar. On a transport failure or any other
        // result, the list, the flag and the retrieving message are all left unchanged.
        WwwRun w = new WwwRun(friendsListCall.Generate());
        yield return friendsListCall.RunWww(w);

        if (w.IsGood)
        {
            JObject wtext = JsonConvert.DeserializeObject<JObject>(w.Text);
            if (wtext["result"] != null)
            {
                if (wtext["result"].ToString().ToLower() == "ok")
                {
                    try
                    {
                        // If an entry fails to parse partway through, the list keeps the entries
                        // read before it and friendsListPopulated is not set.
                        friendsList.Clear();
                        for (int i = 0; i < wtext["friendlist"].Count(); i++)
                        {
                            string plName = wtext["friendlist"][i]["name"].ToString();
                            int plId = wtext["friendlist"][i]["friendid"].Value<int>();
                            int level = wtext["friendlist"][i]["level"].Value<int>();
                            int wins = wtext["friendlist"][i]["gameswon"].Value<int>();
                            int losses = wtext["friendlist"][i]["gameslost"].Value<int>();
                            string ava = wtext["friendlist"][i]["avatar"].ToString();

                            friendsList.Add(new FriendsListItem(plName, plId, wins, losses, level, ava));
                        }

                        friendsListPopulated = true;

                        //Turn retrieving... text off
                        retrievingMessage.SetActive(false);
                    }

                    catch (Exception e)
                    {
                        QualeniaLogger.LogException(e);
                        QualeniaLogger.LogError($"Error parsing server response: {wtext}");
                    }
                }
            }
        }
    }

    public IEnumerator FetchAndDisplayFriends()
    {
        yield return StartCoroutine(FetchFriendsList());
        // This runs even when the fetch failed, so the rows show whatever friendsList holds at
        // that point.
        SetFriendsListUI();
        SetAddFriendBtnInteractable(false);
    }

    public void SetFriendsListUI()
    {
        // Clamping comes first so the start index is valid for the current count, for example
        // after a removal shrinks the list.
        ClampScrollIndex();

        SortFriends();

        //Clear fields
        for (int i = 0; i < friendsListUIItems.Count; i++)
        {
            if (i + friendsListStartIdx < friendsList.Count)
            {
                //Shade every other row
                bool shouldShade = !((i + friendsListStartIdx) % 2 == 0);
                friendsListUIItems[i].SetFields(friendsList[i + friendsListStartIdx], shouldShade);
            }
            else
            {
                //Clear the fields not filled with a friend
                bool shouldShade = !((i + friendsListStartIdx) % 2 == 0);
                friendsListUIItems[i].SetInactive(shouldShade);
            }
        }

        scrollUpBtn.interactable = friendsListStartIdx > 0;
        // With 12 friends and 5 rows, scrolling down stays enabled while the start is below 7.
        // With 3 friends the limit is -2, so it is never enabled.
        scrollDownBtn.interactable = friendsListStartIdx < (friendsList.Count - (friendsListUIItems.Count));
    }

    public void AddFriend()
    {
        //play click sound
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);

        //Close the popup
        addFriendPopup.gameObject.SetActive(false);

        //Send an add friend info to the server
        this.addingFriend = true;
        // addingFriend is set before this check so the button is disabled while the request runs.
        SetAddFriendBtnInteractable(false);
        var data = new WWWForm();
        // The add request identifies the player by name, while removal sends the numeric id.
        data.AddField("friendname", playerField.text);
        WwwRun wwwRun = new WwwRun(addFriendCall.Generate(data.data));
        StartCoroutine(AddFriendCall(wwwRun));
    }

    public IEnumerator AddFriendCall(WwwRun wwwRun)
    {
        yield return addFriendCall.RunWww(wwwRun);

        // Cleared before the refresh so the button check inside FetchAndDisplayFriends can enable
        // the button again.
        this.addingFriend = false;

        if (wwwRun.IsGood)
        {
            SetAddFriendSuccess("Player added to favorites!");
        }
        else
        {
            SetAddFriendError($"Error: {wwwRun.TextOrError}");
        }

        //Fetch the friends list async cuz we can't set friendspopulated false
        yield return StartCoroutine(FetchAndDisplayFriends());
    }

    public void RemoveFriend(string plName)
    {
        //play click sound
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);

        //Close the popup
        removeFriendPopup.gameObject.SetActive(false);

        // The id is looked up by an exact name match in the current friendsList.
        int plId = friendsList.Where(pl => pl.playerName == plName).SingleOrDefault().playerId;
        var data = new WWWForm();
        data.AddField("friendid", plId);
        WwwRun wwwRun = new WwwRun(removeFriendCall.Generate(data.data));
        StartCoroutine(RemoveFriendCall(wwwRun));
    }

    public IEnumerator RemoveFriendCall(WwwRun wwwRun)
    {
        yield return removeFriendCall.RunWww(wwwRun);

        //Fetch the friends list async cuz we can't set friendspopulated false
        yield return StartCoroutine(FetchAndDisplayFriends());

        // Clears any stale add error and re-checks with messages on, so "already added" reappears
        // if the name in the field is still a favorite.
        ClearAddFriendError();
        SetAddFriendBtnInteractable(true);
    }

    public List<int> GetRecord(string plName)
    {
        List<int> record = new List<int>();
        record.Add(0);
        record.Add(0);
        return record;
    }

    public void ScrollDown()
    {
        //play click sound
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);

        // No bound is checked here; SetFriendsListUI clamps the index through ClampScrollIndex.
        friendsListStartIdx++;
        SetFriendsListUI();
    }

    public void ScrollUp()
    {
        //play click sound
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);

        friendsListStartIdx--;
        SetFriendsListUI();
    }

    public void ClampScrollIndex()
    {
        // The highest valid start is count minus rows: 12 friends and 5 rows give 7. A list
        // shorter than the rows gives a negative value, which the next check lifts to 0.
        if (friendsListStartIdx > (friendsList.Count - friendsListUIItems.Count))
        {
            friendsListStartIdx = friendsList.Count - friendsListUIItems.Count;
        }

        if (friendsListStartIdx < 0)
        {
            friendsListStartIdx = 0;
        }
    }

    public void SortFriends()
    {
        // Ascending order by name using string.CompareTo, which compares by the current culture.
        friendsList.Sort(delegate (FriendsListItem p1, FriendsListItem p2) { return p1.playerName.CompareTo(p2.playerName); });
    }

    public void AddFriendClick()
    {
        //play click sound
        SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);

        //Check if you already have this user as a friend
        if (!string.IsNullOrEmpty(playerField.text))
        {
            // The confirmation opens only for a non-empty name that is not already a favorite;
            // otherwise the click only plays the sound.
            if (friendsList.Where(pl => pl.playerName == playerField.text).Count() == 0)
            {
                // The handlers are assigned with = so each opening replaces the previous handlers
                // instead of stacking them.
                addFriendPopup.onNoClick = (o, e) => addFriendPopup.gameObject.SetActive(false);
                addFriendPopup.onYesClick = (o, e) => AddFriend();
                addFriendPopup.descriptionLabel.text = $"Add {playerField.text} to your favorites?";
                addFriendPopup.gameObject.SetActive(true);
            }
        }
    }
}
