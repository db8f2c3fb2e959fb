/*
 * Shows one avatar choice. Assigning avatar hides the element when the value is null, otherwise it
 * loads the picture and picks a button style for locked, selected or available. Locked avatars
 * show their text and the lock image; the others show their name.
 */
using UnityEngine;
using UnityExtensions;

public class GuiAvatar : GuiElement {

	public GuiImage avatarImage;
	public GuiLabel avatarText;
	public GuiButton avatarButton;
	public GuiImage lockImage;
	Avatar _avatar;

	public string lockedButtonStyleName = "graybutton_frameonly";
	public string availableButtonStyleName = "bluebutton_frameonly";
	public string selectedButtonStyleName = "redbutton_frameonly";

	public Avatar avatar
	{
		get 
		{
			return _avatar;
		}
		set
		{
			_avatar = value;
			if (_avatar == null)
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
				// The texture comes from Resources at "avatar/" + name.
				avatarImage.texture = (Resources.Load("avatar/" + _avatar.name) as Texture2D).ToGuiTexture();
				if (_avatar.isLocked)
				{
					avatarButton.guiStyleName = lockedButtonStyleName;
					avatarText.text = _avatar.text;
				}
				else
				{
					if (_avatar.isSelected)
					{
						avatarButton.guiStyleName = selectedButtonStyleName;
					}
					else
					{
						avatarButton.guiStyleName = availableButtonStyleName;
					}
					avatarText.text = _avatar.name;
				}
			}
			
			// Runs outside the null branch, so the lock image is turned off for a null avatar as
			// well.
			lockImage.enabled = _avatar != null && _avatar.isLocked;
		}
	}
}
