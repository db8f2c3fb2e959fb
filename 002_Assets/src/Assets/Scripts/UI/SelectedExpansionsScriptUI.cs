/*
 * Builds one toggle button per configured expansion entry from a prefab and parents it under this
 * object. Later it turns the buttons' states into selection data. Each button's state comes from a
 * player preference keyed by prefix plus expansion name, or, after ShowSelected, from a given
 * SelectedExpansions object. ShowSelected clears the prefix and turns off the preference path.
 * When the either mode is on, a multi-state toggle sets every button to one state at once and
 * saves it. The getters walk buttonInfo and _buttons together by index, so Awake keeps both arrays
 * the same length and order.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using com.belvaro;

/// <summary>
/// This script deals with managing all the expansion buttons.
/// </summary>
public class SelectedExpansionsScriptUI : MonoBehaviour {

	/// <summary>
	/// Preference key prefix. An empty value gives every button an empty key, and because
	/// ShowSelected empties it, a later RefreshButtons also passes empty keys.
	/// </summary>
	public string prefPrefix = "selexp.";

	public bool withEitherMode;
	public bool displayOnly;
	public bool allowLockedAndActive;
	public ScreenHelper screenHelper;

	public GameObject buttonPrefab;

	public List<StarRealmsExpansion> availableExpansions;

	public ExpansionButtonInfo[] buttonInfo;

	public const string prefPrefixOnline = "selexp.online.";
	public const string prefPrefixChallenge = "selexp.challenge.";
	public const string prefPrefixVsAi = "selexp.vsai.";
	public const string prefPrefixPassPlay = "selexp.passplay.";

	public ToggleWithMultiStates toggleWithMultiStates;

	SelectedExpansions mSel;
	ExpansionToggleButtonUI[] _buttons;
	bool getExpansionsFromPref = true;
	
	void Awake() {
		// Keeps only expansions whose availability flag is true; the dictionary step just collects
		// the keys. Buttons for expansions outside this list are still created but hidden, so
		// indices stay aligned with buttonInfo.
		availableExpansions = StarRealmsExpansionAvailability.IsAvailable.Where(e => e.Value == true).ToDictionary(e=>e.Key,e=>e.Key).Keys.ToList();
		toggleWithMultiStates.gameObject.SetActive(withEitherMode);
		if(withEitherMode) {
			toggleWithMultiStates.onStateChange.AddListener(this.OnStateChange);
		}		
		_buttons = new ExpansionToggleButtonUI[buttonInfo.Length];
		for(int i = 0; i < buttonInfo.Length; i++) {
			ExpansionButtonInfo bi = buttonInfo[i];
			GameObject buttonObj = GameObject.Instantiate(buttonPrefab);
			ExpansionToggleButtonUI button = buttonObj.GetComponent<ExpansionToggleButtonUI>();
			button.bi = bi;
			button.screenHelper = this.screenHelper;
			button.withEitherMode = this.withEitherMode;
			button.allowLockedAndActive = this.allowLockedAndActive;
			// Stays true unless ShowSelected ran before Awake. In that case mSel supplies the
			// status (1 selected, 0 not) instead of a preference.
			if(getExpansionsFromPref == true) {
				if(string.IsNullOrEmpty(prefPrefix)) {
					button.SetPref(string.Empty);
				} else {
					button.SetPref(prefPrefix + bi.expansion.ToString());
				}
			} else {
				button.Status = mSel.HasExpansion(bi.expansion) ? 1 : 0;
			}
			buttonObj.transform.SetParent(this.transform);
			buttonObj.transform.localPosition = Vector3.zero;
			buttonObj.transform.localScale = Vector3.one;
			_buttons[i] = button;

			if(availableExpansions.Contains(bi.expansion) == false) {
				buttonObj.SetActive(false);
			}

			if(displayOnly == true) {
				button.button.interactable = false;
			}
		}
	}

    public void RefreshButtons()
    {
        for (int i = 0; i < _buttons.Length; i++)
        {
            if (string.IsNullOrEmpty(prefPrefix))
            {
                _buttons[i].SetPref(string.Empty);
            }
            else
            {
                _buttons[i].SetPref(prefPrefix + _buttons[i].bi.expansion.ToString());
            }
        }
    }

	/// <summary>
	/// Maps a button status to the server flag: 0 is no, 1 is yes and 2 is any. Any other status
	/// throws, so buttons must hold only these three values.
	/// </summary>
	SelectedExpansionFlagEnum toflag(int status) {
		switch(status) {
			case 0: return SelectedExpansionFlagEnum.no;
			case 1: return SelectedExpansionFlagEnum.yes;
			case 2: return SelectedExpansionFlagEnum.any;
			default: throw new System.ArgumentException("status=" + status);
		}
	}

    /// <summary>
    /// Relies on _buttons[i] matching buttonInfo[i]; for example, a button at status 2 yields flag
    /// any under the expansion's server name.
    /// </summary>
    public SelectedExpansionInfo[] GetExpansionInfo() {
		return buttonInfo.Select((exp,i) => new SelectedExpansionInfo() { 
			expansion = StarRealmsExpansionNames.ServerNames[exp.expansion],
			flag = toflag(_buttons[i].Status)			
		}).ToArray();
    }

    /// <summary>
    /// Ignores button states: an expansion whose lock type is purchased is sent as any, otherwise
    /// as yes.
    /// </summary>
    public SelectedExpansionInfo[] GetQuickPlayExpansionInfo() {
		return buttonInfo.Select( (exp,i) => new SelectedExpansionInfo() { 
			expansion = StarRealmsExpansionNames.ServerNames[exp.expansion],
			flag = (Registration.Instance.IsPurchase(_buttons[i].bi.lockType) ? (SelectedExpansionFlagEnum.any):(SelectedExpansionFlagEnum.yes))
		}).ToArray();
    }


    /// <summary>
    /// Any nonzero status counts as selected, including 2; statuses 0, 1 and 2 give false, true and
    /// true.
    /// </summary>
    public SelectedExpansions GetSelectedExpansions()
    {
        SelectedExpansions result = new SelectedExpansions();
        for (int i = 0; i < buttonInfo.Length; i++)
        {
            result.SetExpansion(buttonInfo[i].expansion, (_buttons[i].Status == 0) ? false : true);
            if (_buttons[i].Status > 0)
                QualeniaLogger.Log("[GetSelectedExpansions] " + buttonInfo[i].expansion + " is added");
        }
        return result;
    }

    /// <summary>
    /// Hooked up only when withEitherMode is set. The state index becomes each button's status
    /// directly, so it must be 0, 1 or 2 for toflag to accept it later.
    /// </summary>
    void OnStateChange(int stateIdx) {
		for(int i = 0; i < _buttons.Length; i++) {
			_buttons[i].Status = stateIdx;
			_buttons[i].SavePref();
		}
	}
	
	/// <summary>
	/// Status here is only ever 0 or 1, so the any state is never shown from a given selection.
	/// </summary>
	public void ShowSelected(SelectedExpansions sel) {
		prefPrefix = string.Empty;
		getExpansionsFromPref = false;
		mSel = sel;
		
		for(int i = 0; i < _buttons.Length; i++) {
			_buttons[i].Status = mSel.HasExpansion(_buttons[i].bi.expansion) ? 1 : 0;
		}
	}
}
