/*
 * Drives a paged avatar picker on the start menu. Update starts one fetch of the player's avatars,
 * and the coroutine parses the JSON reply and records the selected avatar name. It then builds the
 * fixed avatar table, unlocks the names the server returned and fills the visible rows. The next
 * and previous buttons move the window one page of rows at a time. Choosing an unlocked avatar
 * hands a set-avatar request to the network screen, whose callback moves the selection flag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.belvaro;

public class SelectAvatarScreen : StartMenuScreen
{
	/// <summary>
	/// Holds the same Avatar objects as userAvatars, keyed by name for the unlock and selection
	/// lookups; names must be unique because Add throws on a repeated key.
	/// </summary>
	public Dictionary<string, Avatar> defaultAvatars = new Dictionary<string, Avatar>();
	/// <summary>
	/// Avatars in the order the table adds them, which is the order the rows display them.
	/// </summary>
	public List<Avatar> userAvatars = new List<Avatar>();

	public GameObject nextBtn;
	public GameObject prevBtn;
	public GuiLabel loadingLabel;
	/// <summary>
	/// Index into userAvatars of the avatar shown in the first row; paging moves it by rows.Length.
	/// </summary>
	private int mScrollIdx = 0;
	public GuiAvatar[] rows;

	public WwwCall listAvatarsCall;
	public WwwCall setAvatarCall;

	/// <summary>
	/// Non-null while the list request is in flight, which makes a second FetchUserInfo return
	/// early.
	/// </summary>
	private WwwRun listAvatars;
	/// <summary>
	/// The avatar currently flagged isSelected, or null when the player's avatar name is not in the
	/// table.
	/// </summary>
	private Avatar current_avatar;
	private string[] avail_avatars;

	/// <summary>
	/// Set before the request starts and never reset in this class, so Update triggers the fetch
	/// only once per screen instance, whatever its outcome.
	/// </summary>
	bool mHasFetched = false;

	
	public new void Start()
	{
		base.Start();
		// Runs before any data exists, so every row gets null and both paging buttons are hidden,
		// because 0 + rows.Length < 0 and 0 > 0 are both false.
		RefreshButtons();
	}

	private void FetchUserInfo()
	{
		// The label is set even when a request is already running; the early return then leaves
		// that request untouched.
		loadingLabel.text = "Fetching...";
		if (listAvatars != null)
		{
			return;
		}

		mHasFetched = true;
		
		listAvatars = new WwwRun(
			listAvatarsCall.Generate()
			);
		StartCoroutine(DoFetchUserInfo());
	}


	public IEnumerator DoFetchUserInfo()
	{
		yield return listAvatarsCall.RunWww(listAvatars);
		
		string errorMessage = "Error: ";
		
		// Only a reply whose result is "ok", in any letter case, is parsed; "err" shows the server
		// message, and any other or missing result leaves the label as it was.
		if (listAvatars.IsGood)
		{
			var jobj = JsonConvert.DeserializeObject<JObject>(listAvatars.Text);
			if( jobj[ "result" ] != null)
			{
				if( jobj[ "result" ].ToString().ToLower() == "ok")
				{
					try
					{
						avail_avatars = jobj[ "avatars" ].Select(a => a.ToString()).ToArray();
						// A reply without selectedavatar falls back to Scout.
						OnlineInfoManager.Instance.PlayerAvatar.Value = jobj[ "selectedavatar" ] != null ? jobj[ "selectedavatar" ].ToString() : "Scout";
						// Must follow the two assignments above, because building the table reads
						// avail_avatars and PlayerAvatar to set the lock and selection flags.
						retrieveDefaultAvatars();
						loadingLabel.text = string.Empty;
						RefreshButtons();
					}
					catch( Exception e )
					{
						QualeniaLogger.LogError(string.Format("Exception: {0}, {1}", e.Message, e.StackTrace));
						QualeniaLogger.LogError(string.Format("Error parsing server response: {0}", jobj));
						loadingLabel.text = errorMessage + e.Message;
					}
					mHasFetched = true;
					// The ok path clears the request and returns here, skipping the error handling
					// below.
					listAvatars = null;
					yield break;
				}
				else if( jobj["result"].ToString().ToLower() == "err")
				{
					errorMessage += jobj["message"].ToString();
					loadingLabel.text = errorMessage;
				}
			}
		}
		else
		{
			loadingLabel.text = (errorMessage + listAvatars.TextOrError);
		}
		
		listAvatars = null;
	}

	void RefreshButtons()
	{
		// Example: with 4 rows, mScrollIdx 4 and 10 avatars, the rows get avatars 4 to 7; next
		// stays visible because 8 < 10, and prev because 4 > 0. Rows past the end get null.
		for (int i = 0; i < rows.Length; ++i)
		{
			int avatarIdx = i + mScrollIdx;
			Avatar r = (avatarIdx >= userAvatars.Count) ? null : userAvatars[avatarIdx];
			rows[i].avatar = r;
		}

		nextBtn.SetActive(mScrollIdx + rows.Length < userAvatars.Count);
		prevBtn.SetActive(mScrollIdx > 0);
	}
	
	new public void Update()
	{
		base.Update();

		if (listAvatars == null &&
		    !mHasFetched)
		{
			FetchUserInfo();
		}
	}

	private void retrieveDefaultAvatars()
	{
		// Every entry starts locked and unselected, with its unlock caption as text; the call
		// order fixes the display order.
		addNewAvatar("Scout", string.Empty, true, false);
		addNewAvatar("Viper", string.Empty, true, false);
		addNewAvatar("Explorer", "Level 2", true, false);
		addNewAvatar("Imperial Fighter", "Level 4", true, false);
		addNewAvatar("Battle Pod", "Level 6", true, false);
		addNewAvatar("Missile Bot", "Level 8", true, false);
		addNewAvatar("Corvette", "Level 10", true, false);
		addNewAvatar("Ram", "Level 12", true, false);
		addNewAvatar("Battle Station", "Level 14", true, false);
		addNewAvatar("Trading Post", "Level 16", true, false);
		addNewAvatar("Imperial Frigate", "Level 18", true, false);
		addNewAvatar("Blob Wheel", "Level 20", true, false);
		addNewAvatar("Embassy Yacht", "Level 22", true, false);
		addNewAvatar("Survey Ship", "Level 24", true, false);
		addNewAvatar("Blob Destroyer", "Level 26", true, false);
		addNewAvatar("Recycling Station", "Level 28", true, false);
		addNewAvatar("Space Station", "Level 30", true, false);
		addNewAvatar("Stealth Needle", "Level 32", true, false);
		addNewAvatar("Patrol Mech", "Level 34", true, false);
		addNewAvatar("Barter World", "Level 36", true, false);
		addNewAvatar("Freighter", "Level 38", true, false);
		addNewAvatar("Imperial Trader", "Level 40", true, false);
		addNewAvatar("Battlecruiser", "Level 50", true, false);
		addNewAvatar("Construction Hauler", "Level 60", true, false);
		
		addNewAvatar("Federation Shuttle", "Play 50 Games", true, false);
		addNewAvatar("Trade Bot", "Play 100 Games", true, false);
		addNewAvatar("Trade Pod", "Play 200 Games", true, false);
		addNewAvatar("Trade Escort", "Play 500 Games", true, false);
		addNewAvatar("Battle Mech", "Play 1000 Games", true, false);
		addNewAvatar("War World", "Play 2500 Games", true, false);
		addNewAvatar("Defense Center", "Play 5000 Games", true, false);
		addNewAvatar("Blob Fighter", "Hard Mode Campaign", true, false);
		addNewAvatar("Pirates", "Hard Mode Campaign", true, false);
		addNewAvatar("Nemesis Beast", "Hard Mode Campaign", true, false);
		addNewAvatar("Battle Barge", "Hard Mode Campaign", true, false);
		addNewAvatar("Battle Screecher", "Hard Mode Campaign", true, false);
		addNewAvatar("Defense Bot", "Hard Mode Campaign", true, false);
		addNewAvatar("Black Hole", "Hard Mode Campaign", true, false);
		addNewAvatar("Ram Pilot", "Hard Mode Campaign", true, false);
		addNewAvatar("Customs Frigate", "Hard Mode Campaign", true, false);
		addNewAvatar("The Oracle", "Hard Mode Campaign", true, false);
		addNewAvatar("Falcon", "Hard Mode Campaign", true, false);
		
		addNewAvatar("Merc Cruiser", "Kickstarter", true, false);
		
		addNewAvatar("Brain World", "Brain World", true, false);
		
		addNewAvatar("Dreadnaught", "Top 100 Lifetime", true, false);
		addNewAvatar("Fleet HQ", "Top 10 Lifetime", true, false);
		addNewAvatar("Blob Carrier", "Top 100 Monthly", true, false);
		addNewAvatar("Mothership", "Top 10 Monthly", true, false);
		addNewAvatar("Flagship", "Top 100 Weekly", true, false);
		addNewAvatar("Central Office", "Top 10 Weekly", true, false);

		// On a miss, TryGetValue leaves current_avatar null, which the choose callback checks
		// before unflagging it.
		if (defaultAvatars.TryGetValue(OnlineInfoManager.Instance.PlayerAvatar.Value, out current_avatar))
			current_avatar.isSelected = true;
		// Server names with no matching table entry are ignored.
		for( int i = 0; i < avail_avatars.Length; ++i) {
			Avatar avatar;
			if (defaultAvatars.TryGetValue(avail_avatars[i], out avatar))
				avatar.isLocked = false;
		}
	}

	private void addNewAvatar(string name, string text, bool isLocked, bool isSelected)
	{
		Avatar avatar = new Avatar();
		avatar.name = name;
		avatar.text = text;
		avatar.isLocked = isLocked;
		avatar.isSelected = isSelected;
		defaultAvatars.Add(avatar.name, avatar);
		userAvatars.Add(avatar);
	}


	public void ScrollNext()
	{
		// Advances a full page; RefreshButtons hides the next button once the page reaches the end
		// of the list.
		mScrollIdx += rows.Length;
		RefreshButtons();
	}
	
	public void ScrollPrev()
	{
		mScrollIdx -= rows.Length;
		RefreshButtons();
	}
	
	public void chooseAvatar(string btnIdx)
	{
		// btnIdx arrives as text, so a non-numeric value makes Parse throw.
		int i_btnIdx = Int32.Parse(btnIdx);
		Avatar avatar = rows[i_btnIdx].avatar;

		QualeniaLogger.Log("Choosing avatar " + avatar.name);
		// Locked avatars and the one already selected are only logged and send no request.
		if (!avatar.isLocked &&
		    !avatar.isSelected)
		{
			WWWForm form = new WWWForm();
			form.AddField("avatarname", avatar.name);
			
			WwwRun setAvatar = new WwwRun(
				setAvatarCall.Generate(form.data)
				);
			
			PerformNetworkScript.Init(
				"Change avatar",			 // title
				"Changing avatar...",       // body
				setAvatar,             // WwwRun
				setAvatarCall,// WWW_CALL
				delegate(PerformNetworkScript script, Newtonsoft.Json.Linq.JObject wText) {
				
				// Inside the callback given to Init, the old selection is unflagged and the chosen
				// avatar is flagged and written to PlayerAvatar, so local state changes without a
				// refetch.
				if (current_avatar != null)
					current_avatar.isSelected = false;
				current_avatar = avatar;
				current_avatar.isSelected = true;
				
				OnlineInfoManager.Instance.PlayerAvatar.Value = avatar.name;
				
				return "b:";
			},
				true);
			LoadMenu("PerformNetworkScreen");
		}
	}
}

/// <summary>
/// Plain data for one avatar entry. name doubles as the dictionary key, and text is the unlock
/// caption. isLocked starts true until the server list clears it, and isSelected marks the current
/// choice.
/// </summary>
public class Avatar {
	public string name;
	public string text;
	public bool isLocked;
	public bool isSelected;
}
