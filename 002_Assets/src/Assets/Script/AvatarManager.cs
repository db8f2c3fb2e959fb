/*
 * Displays one Avatar in a slot. Assigning Avatar refreshes the view: a null value hides the slot,
 * otherwise the texture loads from Resources under "avatar/" plus the name. The image and frame
 * are then tinted by locked and selected state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AvatarManager : MonoBehaviour {

	public RawImage avatarImage;
	public Image avatarFrame;
	public TextMeshProUGUI label;
	public GameObject lockObject;

	public Color lockedColor;
	public Color availableColor;
	public Color selectedColor;

	private Avatar _avatar;

	public Avatar Avatar {
		get { return _avatar; }
		set {
			_avatar = value;
			Refresh ();
		}
	}

	private void Refresh ()
	{
		if (_avatar == null) {
			this.gameObject.SetActive (false);
			return;
		}
		this.gameObject.SetActive (true);
		avatarImage.texture = Resources.Load ("avatar/" + _avatar.name) as Texture2D;
		// Locked avatars keep a plain frame; the selected highlight applies only to unlocked ones.
		if (_avatar.isLocked) {
			avatarImage.color = lockedColor;
			avatarFrame.color = availableColor;
		} else {
			avatarImage.color = availableColor;
			if (_avatar.isSelected) {
				avatarFrame.color = selectedColor;
			} else {
				avatarFrame.color = availableColor;
			}
		}
		label.text = _avatar.text;
		lockObject.SetActive (_avatar.isLocked);
	}
}
