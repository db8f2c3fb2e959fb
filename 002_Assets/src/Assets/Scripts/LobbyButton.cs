/*
 * Drives one lobby list entry built on the legacy GUI elements. Assigning gameItem fills the
 * labels, switches the realtime and async indicators and picks a LobbyButtonMode from the item's
 * state flags. ApplyMode then finds the matching theme in settings, and ApplySetting copies its
 * textures, style name and badge colors onto the child elements. Update reapplies the theme
 * whenever the public mode field differs from the last applied one, so changing mode from outside
 * also restyles the button. OnClick sends the stored item to the screen object, choosing the call
 * from its queue, challenge and ended flags.
 */
using UnityEngine;
using System;
using com.belvaro;

[Serializable]
public class LobbyButtonTheme
{
    /// <summary>
    /// This is the key ApplyMode searches for. If two entries share a mode, only the first one in
    /// settings is ever used.
    /// </summary>
    public LobbyButtonMode mode;
    public Texture2D bkgTexture;
    /// <summary>
    /// This is a name, not a texture. It is assigned as a string to headImage.atlasImage.
    /// </summary>
    public string headTextureName;
    public string frameStyleName;
    public Texture2D leftBadgeTexture;
    public Color leftBadgeFontColor;
    public Texture2D rightBadgeTexture;
    public Color rightBadgeFontColor;
}

public class LobbyButton : GuiElement 
{
	public LobbyButtonTheme[] settings;
	/// <summary>
	/// Holds the last theme passed to ApplySetting. While it is null, Update calls ApplyMode on
	/// every frame.
	/// </summary>
	LobbyButtonTheme mCurSetting;
	
	public GuiImage bkgImage;
	public GuiAtlasImage headImage;
	public GuiButton frame;
	public GuiImage leftBadge;
	public GuiImage rightBadge;
	public GuiLabel leftBadgeLabel;
	public GuiLabel rightBadgeLabel;
	public GuiLabel textLabel;
	public GuiLabel textLabel2;

	public GameObject realtimeIndicator;
	public GameObject asyncIndicator;
	
	public MenuGameItem gameItem 
	{
		set 
		{ 
			MenuGameItem item = value;
			mGameItem = value; 
			if(null == item)
			{ 
				gameObject.SetActive(false);
			} 
			else 
			{ 
				gameObject.SetActive(true); 
				// Only the timed-out challenge branch and the timeout-ended branch write this
				// label, so clearing it first keeps a reused button from showing an old "Expired"
				// or "Timed Out".
				textLabel2.text = string.Empty;
				if(item.IsAsync)
				{
					asyncIndicator.SetActive(true);
					realtimeIndicator.SetActive(false);
				}
				else if(item.IsRealtime)
				{
					asyncIndicator.SetActive(false);
					realtimeIndicator.SetActive(true);
				}
				else
				{
					asyncIndicator.SetActive(false);
					realtimeIndicator.SetActive(false);
				}
					
				// The order of these checks matters. An item that is in progress or waiting to
				// start is shown by turn even if its challenge or ended flags are also set.
				if(item.IsInProgress || item.IsWaitStart)
				{
					textLabel.text = "vs " + item.otherPlayer; 
					leftBadgeLabel.text = Math.Abs(item.MyAuth).ToString();
					rightBadgeLabel.text = Math.Abs(item.OppAuth).ToString();
					// The nested ternaries map turn and league to four modes. For example,
					// IsMyTurn false with IsLeagueGame true gives TheirTurnLeague.
					ApplyMode(item.IsMyTurn ? item.IsLeagueGame ? LobbyButtonMode.YourTurnLeague : LobbyButtonMode.YourTurn : item.IsLeagueGame ? LobbyButtonMode.TheirTurnLeague : LobbyButtonMode.TheirTurn);
				}
				else if(item.IsChallenge)
				{
					if(item.IsChallengeCancelled)
					{
						textLabel.text = "vs " + item.otherPlayer + " : Cancelled";  
						ApplyMode(LobbyButtonMode.ChallengeInactive);
						// These early returns skip the To/From labelling. All three inactive
						// challenge states end up with the ChallengeInactive theme.
						return;
					}
					if(item.IsChallengeTimedOut)
					{
						textLabel.text = "vs " + item.otherPlayer + " : Cancelled"; 
						textLabel2.text = "Expired";
						ApplyMode(LobbyButtonMode.ChallengeInactive);
						return;
					}
					if(item.IsChallengeRejected)
					{
						textLabel.text = "vs " + item.otherPlayer + " : Declined";
						ApplyMode(LobbyButtonMode.ChallengeInactive);
						return;
					}
					if(item.IsChallenger)
					{ 
						textLabel.text = "To " + item.otherPlayer; 
						ApplyMode(LobbyButtonMode.ChallengeInactive);
					} 
					else 
					{
						textLabel.text = "From " + item.otherPlayer;
						ApplyMode(LobbyButtonMode.Challenge);
					}
				} 
				else if(item.IsEnded)
				{
					textLabel.text = "vs " + item.otherPlayer; 
					if(item.WinReason == "timeout")
					{
						textLabel2.text = "Timed Out";
					}
					leftBadgeLabel.text = Math.Abs(item.MyAuth).ToString();
					rightBadgeLabel.text = Math.Abs(item.OppAuth).ToString();
					ApplyMode(item.IsWinner ? item.IsLeagueGame ? LobbyButtonMode.YouWonLeague : LobbyButtonMode.YouWon : item.IsLeagueGame ? LobbyButtonMode.YouLostLeague : LobbyButtonMode.YouLost);
				}
				else if(item.IsWaitJoin)
				{
					textLabel.text = "Please Wait...";
					ApplyMode(item.IsLeagueGame ? LobbyButtonMode.PleaseWaitMatchingLeague : LobbyButtonMode.PleaseWaitMatching);
				}
				else
				{
					// Unknown states still leave the button visible: the game id is logged and the
					// YouLost theme is used.
					QualeniaLogger.Log("UNKNOWN MODE gid=" + item.GameId);
					textLabel.text = "Unknown mode"; 
					ApplyMode(LobbyButtonMode.YouLost);
				}
			}

		}
	}
	
	public OnlineMainScript screen;
	public LobbyButtonMode mode = LobbyButtonMode.Challenge;
	
	public LobbyButton()
	{
	}

	public void ApplyMode(LobbyButtonMode amode)
	{
		// This is a linear search. If no theme has amode, nothing is changed and mCurSetting keeps
		// its old value.
		foreach(var theme in settings)
		{
			if(theme.mode == amode)
			{
				ApplySetting(theme);
				break;
			}
		}
	}

    public void Update()
    {
		if(mCurSetting == null || mCurSetting.mode != mode)
		{
			ApplyMode(mode);
		}
    }

	public void ApplySetting(LobbyButtonTheme set)
	{
		bkgImage.texture = set.bkgTexture;
		
		headImage.atlasImage = set.headTextureName;
		
		frame.guiStyleName = set.frameStyleName;
		
		leftBadge.texture = set.leftBadgeTexture;
		leftBadgeLabel.OverrideFontColor = true;
		leftBadgeLabel.OverrideColor = set.leftBadgeFontColor;
		
		rightBadge.texture = set.rightBadgeTexture;
		rightBadgeLabel.OverrideFontColor = true;
		rightBadgeLabel.OverrideColor = set.rightBadgeFontColor;

		mCurSetting = set;
		// Copying the mode back here makes Update's comparison match, which stops the theme being
		// reapplied every frame.
		mode = set.mode;
	}
	
	public void OnClick()
	{
		// OnClick reads mGameItem without a null check, so it relies on gameItem having been set
		// to an item. Queue entries only open the cancel popup, with false.
		if(mGameItem.IsQueue)
		{
			screen.ShowCancelPopup(mGameItem, false);
			return;
		}

		// Games that ended by timeout ignore clicks. This check runs before the challenge and
		// ended branches.
		if (mGameItem.WinReason == "timeout") return;

		if(mGameItem.IsChallenge)
		{
			if(!mGameItem.IsChallenger && !mGameItem.IsChallengeRejected)
			{
				screen.GoChallengeScreen(mGameItem);
			}
			else if(mGameItem.IsChallenger && !mGameItem.IsChallengeRejected && !mGameItem.IsInProgress)
			{
				screen.ShowCancelPopup(mGameItem, true);
			}
		} 
		else if(mGameItem.IsEnded)
		{
			screen.PromptEndedGame(mGameItem);
		}
		else
		{
			screen.StartOnlineGame(mGameItem, false);
		}
	}
	
	MenuGameItem mGameItem;
	
}
