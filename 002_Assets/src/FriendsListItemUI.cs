/*
 * One row of the favorites list on the challenge screen. SetFields fills and shows the row's
 * content, and SetInactive hides it but keeps the background for striping. StartChallenge copies
 * the name into the player field and closes the list. RemoveFriendClick points the screen's shared
 * confirmation popup at this row, and its Yes button leads to RemoveFriend.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FriendsListItemUI : MonoBehaviour 
{
	public Image background;
	public Image deleteBtn;
	public RawImage avatar;
	public TextMeshProUGUI playerName;
	public TextMeshProUGUI record;
	public GameObject challengeBtn;

	public OnlineStartChallengeScreenUI onlineStartChallengeScreenUI;

	public void StartChallenge()
	{
		onlineStartChallengeScreenUI.playerField.text = playerName.text;
		onlineStartChallengeScreenUI.HideFriendsList();
		onlineStartChallengeScreenUI.ClearAddFriendError();
	}
	
	public void RemoveFriendClick()
	{
		// Assignment replaces any handlers left by another row, so the popup acts on the row
		// clicked last.
		onlineStartChallengeScreenUI.removeFriendPopup.onNoClick = delegate(object sender, EventArgs e)
		{
			onlineStartChallengeScreenUI.removeFriendPopup.gameObject.SetActive(false);
		};
		onlineStartChallengeScreenUI.removeFriendPopup.onYesClick = delegate(object sender, EventArgs e)
		{
			RemoveFriend();
		};
		onlineStartChallengeScreenUI.removeFriendPopup.descriptionLabel.text = string.Format("Are you sure you want to remove {0} from your favorites?", playerName.text);
		onlineStartChallengeScreenUI.removeFriendPopup.gameObject.SetActive(true);
	}
	
	public void RemoveFriend()
	{
		onlineStartChallengeScreenUI.RemoveFriend(playerName.text);
		onlineStartChallengeScreenUI.removeFriendPopup.gameObject.SetActive(false);
	}

	public void SetFields(OnlineStartChallengeScreenUI.FriendsListItem friend, bool bgVisible)
	{
		deleteBtn.gameObject.SetActive(true);
		// Loads the avatar from Resources at "avatar/" + name; a result that is not a Texture2D
		// becomes null.
		avatar.texture = Resources.Load("avatar/" + friend.avatar) as Texture2D;
		avatar.gameObject.SetActive(true);
		playerName.text = friend.playerName;
		playerName.gameObject.SetActive(true);
		// Rich text puts wins in green and losses in red, for example 5 wins and 2 losses gives "5
		// / 2" in two colors.
		record.text = string.Format("<color=green>{0}</color> / <color=red>{1}</color>", 
			friend.wins.ToString(),  friend.losses.ToString());
		record.gameObject.SetActive(true);
		challengeBtn.SetActive(true);
		background.enabled = bgVisible;
	}

	public void SetInactive(bool bgVisible)
	{
		deleteBtn.gameObject.SetActive(false);
		avatar.gameObject.SetActive(false);
		playerName.gameObject.SetActive(false);
		record.gameObject.SetActive(false);
		challengeBtn.SetActive(false);
		background.enabled = bgVisible;
	}
}
