/*
 * A toggle for one expansion that can be locked behind a purchase. SetButtonInfo fills the labels
 * and images and sets the preference key, and setting the key loads the stored state at once.
 * Toggle flips the state unless the button is read-only. If the button is locked, Toggle instead
 * records the current screen and opens the store for the locking package. UpdateState shows the on
 * or off label and the lock icon from the current state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

public class ToggleLockButton : MonoBehaviour {

	public Toggle toggle;
	public TextMeshProUGUI onLabel;
	public TextMeshProUGUI offLabel;
	public Image lockImage;
	public PackageNames lockType;

	public Image enabled, disabled;

	public bool ReadOnly = false;

	private string prefName;

	public bool Toggled {
		get {
			return toggle.isOn;
		}
		// The explicit Invoke makes listeners run even when the new value equals the current one.
		set {
			this.toggle.isOn = value;
			toggle.onValueChanged.Invoke(value);
		}
	}

	public bool IsLocked{
		get {
			// None never locks. Any other package locks the button until Registration reports it
			// as purchased.
			if (lockType == PackageNames.None) {
				return false;
			}
			return !Registration.Instance.IsPurchase(lockType);
		}
	}

	public void SetButtonInfo(ExpansionButtonInfo info, string prefix)
	{
		lockType = info.lockType;

		onLabel.SetText (info.text);
		offLabel.SetText (info.text);
		enabled.sprite = info.selectedImage;
		disabled.sprite = info.deselectedImage;

		if (string.IsNullOrEmpty (prefix)) {
			SetPref (string.Empty);
		} else {
			SetPref (prefix + info.expansion.ToString ());
		}
	}

	private void LoadPref()
	{
		// Locked buttons and buttons with no key always start off, whatever is stored.
		if (IsLocked || string.IsNullOrEmpty (prefName)) {
			Toggled = false;
			return;
		} else {
			// GetInt returns 0 for a missing key, so an unsaved expansion starts off. Only a
			// stored value above 0 turns it on.
			bool val = (PlayerPrefs.GetInt (prefName) > 0) ? true : false;
			com.belvaro.QualeniaLogger.Log (string.Format ("Load Pref {0} v={1}", prefName, val));
			Toggled = val;
		}
	}

	public void SetPref(string pref)
	{
		prefName = pref;

		LoadPref ();
	}

	public void Toggle()
	{
		if (ReadOnly)
			return;
		if (IsLocked) {
			StartMenuScreen screen = this.screen;
			// UnityEngine.Object.ToString gives "name (Type)". Splitting on '(' keeps the text
			// before the first parenthesis as the return screen.
			StoreScreenUI.prevScreen = FindObjectOfType<UiScreen> ().ToString ().Split('(').First();
			StoreScreenUI.RecordPrevScreen (lockType, false);
			if (lockType == PackageNames.MainPackage) {
				screen.LoadMenu ("BuyMainPackageScreen");
			} else {
				BuyExpansionScreenUI.InitPackage = lockType;
				screen.LoadMenu ("BuyExpansionScreenUI");
			}
		} else {
			this.Toggled = !this.Toggled;
		}
	}

	public void UpdateState()
	{
		this.onLabel.gameObject.SetActive (this.toggle.isOn);
		this.offLabel.gameObject.SetActive (!this.toggle.isOn);
		this.lockImage.gameObject.SetActive (this.IsLocked);
	}

	/// <summary>
	/// Walks up from this button through its parents to the nearest StartMenuScreen. It returns
	/// null once it passes the root.
	/// </summary>
	private StartMenuScreen screen {
		get {
			Transform t = this.transform;
			while(true) {
				if (t == null)
					return null;
				StartMenuScreen s = t.gameObject.GetComponent<StartMenuScreen> ();
				if (s != null)
					return s;
				t = t.parent;
			}
		}
	}
}
