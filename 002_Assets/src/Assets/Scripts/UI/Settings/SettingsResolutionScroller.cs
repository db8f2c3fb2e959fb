/*
 * Lists the screen's supported resolutions as clickable clones of a template element and
 * highlights the one matching the current screen size. A fullscreen toggle starts from the current
 * mode. Clicking a resolution or the toggle writes preferences and applies them. After 0.5 seconds
 * it recolours the labels against the screen size then in effect. Labels are stored by their index
 * in Screen.resolutions, so Start and SetSelectedResolution must skip the same duplicates.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using com.belvaro;

/// <summary>
/// Check Scroller set as well - put buttons in the same order as the scroller
/// </summary>
public class SettingsResolutionScroller : MonoBehaviour {

	public GameObject scrollerElement;
	public Transform elementsHolder;
	
	public Vector2 defaultResolution = new Vector2(1280, 800);
	public Color baseColor;
	public Color selectedColor;
	public Toggle fullScreenCheckbox;

	/// <summary>
	/// Keyed by index into Screen.resolutions, not by list position, so skipped duplicates leave
	/// gaps in the keys.
	/// </summary>
	private Dictionary<int, TextMeshProUGUI> _resolutionLabels;
	
	void Start ()
    {
        _resolutionLabels = new Dictionary<int, TextMeshProUGUI>();

        string selection = string.Empty;
		for (int i = 0; i < Screen.resolutions.Length; i++)
		{
		    Resolution res = Screen.resolutions[i];
		    string text = string.Format("{0} x {1}", res.width, res.height);
		    // Only back-to-back entries with the same size are skipped, and the first index of
		    // each run is kept. For example, entries 3 and 4 both at 1920 x 1080 give one button
		    // stored under key 3.
		    if (text == selection)
		    {
		        continue;
		    }
		    selection = text;
		   
			Color color;
			// Highlight selected resolution
			if (Screen.width == res.width && Screen.height == res.height) {
				color = selectedColor;
			} else {
				color = baseColor;
			}

			GameObject scrollerElementGO = GameObject.Instantiate(scrollerElement);
			scrollerElementGO.transform.SetParent(elementsHolder);

			var label = scrollerElementGO.GetComponent<TMPro.TextMeshProUGUI>();
			label.color = color;
			label.text = text;

			var btn = scrollerElementGO.GetComponent<Button>();
			// Resolution is a struct passed by value, so each listener holds its own copy.
			AddClickEvent(btn, res);

            _resolutionLabels.Add(i, label);
		}

		GameObject.Destroy(scrollerElement);

		fullScreenCheckbox.isOn = Screen.fullScreen;
	}

	void AddClickEvent(Button b, Resolution res)
	{
		b.onClick.AddListener(() =>
		{
			SetResolution(res);
		});
	}

	public void SetResolution(Resolution res) 
	{
		QualeniaLogger.Log("Setting resolution " + res.ToString());
		PlayerPrefs.SetInt("resolution.width", res.width);
		PlayerPrefs.SetInt("resolution.height", res.height);
		PlayerPrefs.Save();
		ApplyResolution();			
	}

	public void OnFullScreenCheckboxClick(bool isOn) 
	{
		PlayerPrefs.SetInt("resolution.fullscreen", isOn ? 1 : 0);
		PlayerPrefs.Save();
		ApplyResolution();
	}

	private void ApplyResolution() 
	{
		// Defaults differ from SettingsResolution: an unset fullscreen follows the current screen
		// mode, and an unset size falls back to defaultResolution, 1280 x 800 unless changed in
		// the inspector.
		bool fullscreen = PlayerPrefs.GetInt("resolution.fullscreen", Screen.fullScreen ? 1 : 0) > 0;
		int width = PlayerPrefs.GetInt("resolution.width", Mathf.RoundToInt(defaultResolution.x));
		int height = PlayerPrefs.GetInt("resolution.height", Mathf.RoundToInt(defaultResolution.y));
		if(width > 0 && height > 0) {
			Screen.SetResolution(width, height, fullscreen);
            PlatformAdjustScript.AdjustDragThreshold();
        }

	    // Invoke finds the method by its name string, so that string must match
	    // SetSelectedResolution.
	    Invoke("SetSelectedResolution", 0.5f);
    }

    private void SetSelectedResolution()
    {
        string selection = string.Empty;
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            Resolution res = Screen.resolutions[i];
            string text = string.Format("{0} x {1}", res.width, res.height);
            if (text == selection)
            {
                continue;
            }
            selection = text;

            Color color;
            // Highlight selected resolution
            if (Screen.width == res.width && Screen.height == res.height)
            {
                color = selectedColor;
            }
            else
            {
                color = baseColor;
            }

            // Walks the resolutions exactly as Start does so the kept indices match. An index that
            // Start did not save is logged as an error.
            if (_resolutionLabels.ContainsKey(i))
            {
                _resolutionLabels[i].color = color;
            }
            else
            {
                QualeniaLogger.LogError("No saved resolution index for " + text);
            }
        }
    }
}
