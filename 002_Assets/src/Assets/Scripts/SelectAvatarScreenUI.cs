/*
 * Drives the avatar picker with numbered page buttons. Update starts one fetch of the owned
 * avatars, and the coroutine parses the reply, sets the selected name and builds the avatar table.
 * RefreshButtons then fills the rows from the current page and tints that page's button red.
 * SetPage jumps to a page, and ChooseAvatar sends the chosen name through the network screen,
 * whose callback moves the selection flag locally.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.belvaro;
using UnityEngine.UI;
using TMPro;

public class SelectAvatarScreenUI : ScreenHelper
{
	/// <summary>
	/// Lookup by name over the same objects held in userAvatars; a repeated name makes Add throw.
	/// </summary>
	public Dictionary<string, Avatar> defaultAvatars = new Dictionary<string, Avatar>();
	/// <summary>
	/// Avatars in table order; the rows show a window of this list that starts at mScrollIdx.
	/// </summary>
	public List<Avatar> userAvatars = new List<Avatar>();

	public Image[] pageButtons;
	public TextMeshProUGUI loadingLabel;
	/// <summary>
	/// Index of the avatar in the first row; SetPage keeps it a multiple of the row count.
	/// </summary>
	private int mScrollIdx = 0;
	public AvatarManager[] rows;

	public WwwCall listAvatarsCall;
	public WwwCall setAvatarCall;

	/// <summary>
	/// Holds the list request while it runs; a non-null value makes FetchUserInfo return early.
	/// </summary>
	private WwwRun listAvatars;
	private Avatar current_avatar;
	/// <summary>
	/// Avatar names the server reports as owned; read only while the table is built.
	/// </summary>
	private string[] avail_avatars;

	/// <summary>
	/// Set when the request starts and never reset here, so Update launches at most one fetch per
	/// screen instance.
	/// </summary>
	bool mHasFetched = false;

	
	public new void Start()
	{
		base.Start();
		// Runs before any data arrives: every row gets null and, since mScrollIdx is 0, the first
		// page button turns red.
		RefreshButtons();
	}
	
	private void FetchUserInfo()
	{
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
		
		// Only a result of "ok", in any letter case, is parsed. "err" puts the server message on
		// the label, and any other or absent result leaves the label unchanged.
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
						// Missing selectedavatar falls back to Scout.
						OnlineInfoManager.Instance.PlayerAvatar.Value = jobj[ "selectedavatar" ] != null ? jobj[ "selectedavatar" ].ToString() : "Scout";
						// Must come after both assignments above, since the table builder reads
						// avail_avatars and PlayerAvatar to set the flags.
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
					// The success path clears the request and exits, skipping the error tail
					// below.
					mHasFetched = true;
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
		for (int i = 0; i < rows.Length; ++i)
		{
			// Example: with 6 rows, mScrollIdx 12 and 70 avatars, the rows show avatars 12 to 17;
			// rows past the end of the list get null.
			int avatarIdx = i + mScrollIdx;
			Avatar r = (avatarIdx >= userAvatars.Count) ? null : userAvatars[avatarIdx];
			rows[i].Avatar = r;
		}

		// Integer division gives the zero-based page, so mScrollIdx 12 with 6 rows highlights
		// pageButtons[2].
		int page = (mScrollIdx / rows.Count());
		// Every page button is reset to white first, so only the current page stays red.
		pageButtons.ToList().ForEach(b => {
			b.color = Color.white;
		});
		pageButtons[page].color = Color.red;
	}
	
	new public void Update()
	{
		base.Update();
		
		// Checked every frame; once FetchUserInfo has run, mHasFetched stops any further calls.
		if (listAvatars == null &&
		    !mHasFetched)
		{
			FetchUserInfo();
		}
	}
	
	private void retrieveDefaultAvatars()
	{
		// Each entry is created locked and unselected with its unlock caption; the call order
		// fixes paging, so inserting an entry shifts every later avatar by one slot.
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
		
		addNewAvatar("Peacekeeper", "Level 75", true, false);
		addNewAvatar("Leviathan", "Level 99", true, false);
		
		addNewAvatar("Federation Shuttle", "Play 50 Games", true, false);
		addNewAvatar("Trade Bot", "Play 100 Games", true, false);
		addNewAvatar("Trade Pod", "Play 200 Games", true, false);
		addNewAvatar("Trade Escort", "Play 500 Games", true, false);
		addNewAvatar("Battle Mech", "Play 1000 Games", true, false);
		addNewAvatar("War World", "Play 2500 Games", true, false);
		addNewAvatar("Defense Center", "Play 5000 Games", true, false);
		addNewAvatar("Stealth Tower", "Play 10000 Games", true, false);
		
		addNewAvatar("Blob Fighter", "Normal Mode C1", true, false);
		addNewAvatar("Pirates", "Hard Mode C1", true, false);
		addNewAvatar("Nemesis Beast", "Hard Mode C2", true, false);
		addNewAvatar("Battle Barge", "Hard Mode C3", true, false);
		addNewAvatar("Battle Screecher", "Hard Mode C4", true, false);
		addNewAvatar("Defense Bot", "Hard Mode C5", true, false);
		addNewAvatar("Black Hole", "Hard Mode C6", true, false);
		addNewAvatar("Ram Pilot", "Hard Mode C7", true, false);
		addNewAvatar("Customs Frigate", "Hard Mode C8", true, false);
		addNewAvatar("The Oracle", "Hard Mode C9", true, false);
		addNewAvatar("Falcon", "Hard Mode C10", true, false);
		addNewAvatar("Lancer", "Hard Mode C11", true, false);
		addNewAvatar("Stellar Ray", "Hard Mode C12", true, false);
		addNewAvatar("Research Base", "Hard Mode C13", true, false);
		addNewAvatar("Commodore Zhang", "Hard Mode C14", true, false);
		
		addNewAvatar("Dreadnaught", "Top 100 Lifetime", true, false);
		addNewAvatar("Fleet HQ", "Top 10 Lifetime", true, false);
		addNewAvatar("Blob Carrier", "Top 100 Monthly", true, false);
		addNewAvatar("Mothership", "Top 10 Monthly", true, false);
		addNewAvatar("Flagship", "Top 100 Weekly", true, false);
		addNewAvatar("Central Office", "Top 10 Weekly", true, false);

		addNewAvatar("Merc Cruiser", "Kickstarter", true, false);

		addNewAvatar("Brain World", "Brain World", true, false);
		
		addNewAvatar("StarmarketS1", "Arena Season 1", true, false);
		addNewAvatar("BattleBargeS2", "Arena Season 2", true, false);
		addNewAvatar("Swarmer", "Play 5 Arenas", true, false);
		addNewAvatar("Patrol Cutter", "Play 10 Arenas", true, false);
		addNewAvatar("Orbital Platform", "Play 20 Arenas", true, false);
		addNewAvatar("Mining Mech", "Play 50 Arenas", true, false);
		addNewAvatar("Federation Shipyard", "Play 100 Arenas", true, false);
		addNewAvatar("Moonwurm", "Play 250 Arenas", true, false);
		addNewAvatar("Star Barge", "3 Trophy Stars", true, false);
		addNewAvatar("Convoy Bot", "10 Trophy Stars", true, false);
		addNewAvatar("Bioformer", "20 Trophy Stars", true, false);
		addNewAvatar("Central Station", "35 Trophy Stars", true, false);
		addNewAvatar("Mech Cruiser", "60 Trophy Stars", true, false);
		addNewAvatar("Imperial Palace", "100 Trophy Stars", true, false);

		// A miss leaves current_avatar null, which the choose callback tests before unflagging it.
		if (defaultAvatars.TryGetValue(OnlineInfoManager.Instance.PlayerAvatar.Value, out current_avatar))
			current_avatar.isSelected = true;
		// Owned names without a table entry are skipped.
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
		// Both collections receive the same object, so flags set through the dictionary show in
		// the list the rows read.
		defaultAvatars.Add(avatar.name, avatar);
		userAvatars.Add(avatar);
	}

	public void SetPage(int page) {
		SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
		// page is one-based here: SetPage(3) with 6 rows sets mScrollIdx to 12, which
		// RefreshButtons turns back into index 2.
		mScrollIdx = (page - 1) * rows.Count();
		RefreshButtons();
	}
	
	public void ChooseAvatar(int btnIdx)
	{
		SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click, true);
		// The avatar is whatever that row currently shows for the active page.
		Avatar avatar = rows[btnIdx].Avatar;
		
		QualeniaLogger.Log("Choosing avatar " + avatar.name);
		// Locked avatars and the already selected one are logged but send nothing.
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
					
					// Inside the callback passed to Init, the previous avatar is unflagged and the
					// chosen one is flagged and stored in PlayerAvatar, keeping local state in
					// step without another fetch.
					if (current_avatar != null)
						current_avatar.isSelected = false;
					current_avatar = avatar;
					current_avatar.isSelected = true;
					
					OnlineInfoManager.Instance.PlayerAvatar.Value = avatar.name;
					
					return "b:";
				},
				true);
			// Opens the network screen by name after Init has received the request and callback.
			LoadMenu("PerformNetworkScreen");
		}
	}
}
