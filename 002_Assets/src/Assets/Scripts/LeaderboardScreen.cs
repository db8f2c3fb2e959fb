/*
 * Shows a paged leaderboard fetched from a web call. FetchUserInfo hides the rows and sends a
 * request with the board type, start position and row count. DoRefreshCall waits for the reply,
 * parses the JSON and fills the row scripts and the player's own summary line. Only one request
 * runs at a time: mListWww marks it in flight and is cleared when the coroutine ends. The scroll
 * methods move the start position in steps of the row count, kept between 1 and 1001 minus the row
 * count, and SetMode switches the board type and its toggle.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using com.belvaro;
using UnityEngine;

public class LeaderboardScreen : StartMenuScreen
{
    private string mBoard = "weekly";
    public GuiButton nextBtn;
    public GuiButton prevBtn;
    public GuiLabel loadingLabel;
    public GuiLabel headerLabel;
    public GuiLabel time;
    public GuiLabel youLabel;
    public LeaderboardRowScript[] rows;
    public GameObject rowsRoot;
    private WWW mUserInfoWww;
    private int mScrollIdx = 0;
    public WwwCall getLeaderBoardCall;
    public GuiToggleButton[] toggles;
    private bool mHasFetched = false;
    private WwwRun mListWww;

	//Called by unity at start
	public void Start ()
	{
        base.Start();

	    toggles[0].Toggled = true;

        // Rank time and the player's line stay hidden until a successful reply fills them.
        time.enabled = false;
        youLabel.enabled = false;

        // Start positions are 1-based.
        mScrollIdx = 1;

        FetchUserInfo(true);
	}

    void FetchUserInfo(bool fetchName)
    {
        rowsRoot.SetActive(false);
        loadingLabel.text = "Fetching...";
        youLabel.enabled = false;

        // A request already in flight makes this call do nothing beyond the label changes above,
        // so the new start position is not fetched until called again.
        if (mListWww != null)
        {
            return;
        }

        QualeniaLogger.Log("Start fetching games list");
        mHasFetched = true;

        var parms = new Dictionary<string, string>();
        parms.Add("type", mBoard);
        parms.Add("start", mScrollIdx.ToString());
        parms.Add("rows", rows.Length.ToString());

        if (fetchName)
        {
            // The username is sent only on the first load and on a board change, not when paging.
            parms.Add("username", OnlineInfoManager.Instance.PlayerName);
        }

        mListWww = new WwwRun(getLeaderBoardCall.Generate(parms, null));

        StartCoroutine(DoRefreshCall());
    }

    public IEnumerator DoRefreshCall()
    {
        yield return getLeaderBoardCall.RunWww(mListWww);

        string errorMessage = "Error: ";

        if (mListWww.IsGood)
        {
            JObject data = null;
            try
            {
                data = JsonConvert.DeserializeObject<JObject>(mListWww.Text);
            }
            catch (JsonException)
            {
                loadingLabel.text = errorMessage + mListWww.TextOrError;
            }
            // A reply that fails to parse leaves data null, so only the error label set above is
            // shown.
            if (data != null && data["result"] != null)
            {
                if (data["result"].ToString().ToLower() == "ok")
                {
                    try
                    {
                        time.enabled = true;

                        double timeAgo = data["ago"].Value<double>();

                        // The server's start value replaces the requested one, so later paging
                        // steps from where the server actually began.
                        mScrollIdx = data["start"].Value<int>();

                        time.text = string.Format("Last Rank Calculation: {0} mins ago", (int)timeAgo);
                        # region  Populate Ranks
                        for (int i = 0; i < data["results"].Count(); i++)
                        {
                            string username = data["results"][i]["name"].ToString();
                            string avatar = data["results"][i]["avatar"].ToString();
                            string rank = data["results"][i]["rank"].ToString();
                            string rank_level = data["results"][i]["rank_level"].ToString();
                            string rank_stars = data["results"][i]["rank_stars"].ToString();
                            string rank_total_stars = data["results"][i]["rank_total_stars"].ToString();

                            rows[i].SetRow(rank, avatar, username, rank_level, rank_stars, rank_total_stars);
                            rows[i].gameObject.SetActive(true);
                        }
                        // Rows beyond the number of results are hidden, so a short last page shows
                        // only filled rows.
                        for (int i = data["results"].Count(); i < rows.Length; i++)
                        {
                            rows[i].gameObject.SetActive(false);
                        }
                        #endregion

                        int rank_level_you = data["rank_level"].Value<int>();
                        
                        // A rank level of -1 leaves the player's line hidden.
                        if (rank_level_you != -1)
                        {
                            #region Retrive user's info
                            string type = data["board"].ToString();
                            // Capitalises the first letter, so weekly becomes Weekly.
                            type = char.ToUpper(type[0]) + type.Substring(1);
                            string rank_level = data["rank_level"].ToString();
                            string rank_stars = data["rank_stars"].ToString();
                            string rank_total_stars = data["rank_total_stars"].ToString();

                            var youString = string.Format("{0} <color=grey>{1} Level:</color> <color=yellow>{2}</color>  <color=grey>Wins:</color> {3} <color=grey>/ {4}</color>", OnlineInfoManager.Instance.PlayerName, type, rank_level, rank_stars, rank_total_stars);

                            youLabel.text = youString;
                            youLabel.enabled = true;
                            #endregion
                        }

                        rowsRoot.SetActive(true);
                        loadingLabel.text = String.Empty;
                    }
                    catch (Exception e)
                    {
                        // Any parsing failure is logged; the rows stay hidden and the label keeps
                        // its fetching text because the lines that show them are skipped.
                        QualeniaLogger.LogException(e);
                        QualeniaLogger.LogError(string.Format("Error parsing server response: {0}", data.ToString()));
                    }

                    mHasFetched = true;                 
                    // Cleared here as well because yield break skips the reset at the end.
                    mListWww = null;
                    yield break;
                }
                else if (data["result"].ToString().ToLower() == "err")
                {
                    errorMessage += data["message"].ToString();
                    loadingLabel.text = errorMessage;
                }
            }
        }
        else
        {
            loadingLabel.text = errorMessage + mListWww.TextOrError;
        }

        // Clearing the marker lets the next FetchUserInfo start a request.
        mListWww = null;
    }

    public void Update ()
    {
        base.Update ();
    }

    public void ScrollNext()
    {
        // With 10 rows, paging forward from 1 gives 11, and from 985 it is capped at 991, so the
        // last page ends at 1000.
        mScrollIdx = Math.Min(1001 - rows.Length, mScrollIdx + rows.Length);
        FetchUserInfo(false);
    }

    public void ScrollPrev()
    {
        // With 10 rows, paging back from 11 gives 1, and from 5 it also stops at 1.
        mScrollIdx = Math.Max(1, mScrollIdx - rows.Length);
        FetchUserInfo(false);
    }

    public void ScrollToFirst()
    {
        mScrollIdx = 1;
        FetchUserInfo(false);
    }

    public void ScrollToLast()
    {
        mScrollIdx = 1001 - rows.Length;
        FetchUserInfo(false);
    }
    
    private void SetMode(string m)
    {
        // All toggles are cleared first, then the one whose GameObject name contains the lowercase
        // mode is turned on; a fetch starts only when the board actually changes.
        Array.ForEach(toggles, t => t.Toggled = false);

        if (mBoard != m)
        {
            mBoard = m;
            FetchUserInfo(true);
        }
        Array.Find(toggles, t => t.name.Contains(m.ToLower())).Toggled = true;
    }
}
