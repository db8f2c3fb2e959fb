/*
 * Status 0 means off, 1 on, and 2 "either"; Toggle reaches 2 only when withEitherMode is set.
 * Locked buttons route to a purchase screen instead of toggling. Unlocked ones cycle Status and
 * save it to PlayerPrefs under mPrefName. bi must be assigned before SetPref, because LoadPref,
 * IsLocked and UpdateStyle all read it.
 */
using System.Linq;
using com.belvaro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggle button for each expansion in the choose expansions screen
/// </summary>
public class ExpansionToggleButtonUI : MonoBehaviour 
{
	public Image icon;
	public TextMeshProUGUI label;
	public Color selectedColor;
	public Color deselectedColor;
	public GameObject lockObject;
	public Image toggleIcon;
	public Sprite[] toggleSprites;
	public Button button;

	[HideInInspector]
	public ExpansionButtonInfo bi;
	[HideInInspector]
	public bool withEitherMode = false;

	[HideInInspector]
	public ScreenHelper screenHelper;
	[HideInInspector]
	public bool allowLockedAndActive = false;

	public string mPrefName = null;
	
	private int _status = 0;
	
	/// <summary>
	/// A locked button is forced back to 0 unless allowLockedAndActive is set; every assignment
	/// restyles the button.
	/// </summary>
	public int Status {
		get {
			return _status;
		}
		set {
			_status = value;
			if (IsLocked && !allowLockedAndActive) {
				_status = 0;
			}
			
			UpdateStyle();
		}
	}
	
	public bool IsLocked {get{
		// PackageNames.None means the button is never locked, whatever has been purchased.
		if (bi.lockType == PackageNames.None)
			return false;

			return !Registration.Instance.IsPurchase(bi.lockType);
	}}
	
	public void Toggle() {
		if (IsLocked) {
			// Stores the text before the first '(' of the first UiScreen object's ToString.
			StoreScreenUI.prevScreen = GameObject.FindObjectOfType<UiScreen>().ToString().Split('(').First();
			StoreScreenUI.RecordPrevScreen(bi.lockType, false);
			if (bi.lockType == PackageNames.MainPackage)
			{
				screenHelper.LoadMenu("BuyMainPackageScreen");
			}
			else
			{
				BuyExpansionScreenUI.InitPackage = bi.lockType;
				screenHelper.LoadMenu("BuyExpansionScreenUI");
			}
		} else {
			if (withEitherMode) {
				// Either mode cycles 0→1→2→0; for example, a status of 2 wraps back to 0.
				_status++;
				if (_status > 2) {
					_status = 0;
				}
			} else {
				// Two-state flip: 1 becomes 0, and both 0 and a leftover 2 become 1.
				_status = (_status == 1 ? 0:1);
			}
			// Reassigning through the property applies the lock rule and restyles before the value
			// is saved.
			Status = _status;
			SavePref();
		}
	}
	
	public void SavePref() {
		if (!string.IsNullOrEmpty(mPrefName)) {
			PlayerPrefs.SetInt(mPrefName, Status);
			QualeniaLogger.Log(string.Format("Save Pref {0} v={1}", mPrefName, Status));
			PlayerPrefs.Save();
		}
	}
	
	public void SetPref(string pref) {
		mPrefName = pref;
		
		LoadPref();
	}
	
	// Use this for initialization
	void Start () {

	}
	
	void LoadPref() {
		// A locked button, a missing pref name or an unavailable expansion loads as 0, whatever is
		// stored.
		if (IsLocked || string.IsNullOrEmpty(mPrefName) || StarRealmsExpansionAvailability.IsAvailable[bi.expansion] == false) {
			_status = 0;
		} else {
			// With no stored value, the button starts selected (1).
			_status = PlayerPrefs.GetInt(mPrefName, 1);
			QualeniaLogger.Log(string.Format("Load Pref '{0}' _status={1}", mPrefName, _status));
		}
		// A stored 2 is clamped to 1 when either mode is off.
		if (!withEitherMode && _status > 1) {
			_status = 1;
		}
		UpdateStyle();
	}
	
	void UpdateStyle() {
		SetLock(IsLocked);
		label.text = bi.text;
		
		if (this.Status == 1) {
			icon.sprite = bi.selectedImage;
			label.color = selectedColor;
		} else if(this.Status == 2) {
			icon.sprite = bi.eitherImage;
			label.color = selectedColor;
		} else {
			icon.sprite = bi.deselectedImage;
			label.color = deselectedColor;
		}
		icon.SetNativeSize();
		
		if (IsLocked || !withEitherMode) {
			toggleIcon.enabled = false;
		} else {
			toggleIcon.enabled = true;
			// toggleSprites is indexed by Status, so either mode needs at least three entries.
			toggleIcon.sprite = toggleSprites[this.Status];
		}
	}
	
	void SetLock(bool v) {
		if (lockObject != null) {
			lockObject.SetActive(v);
		}
	}
}
