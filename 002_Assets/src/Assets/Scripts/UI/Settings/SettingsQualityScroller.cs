/*
 * Builds a uGUI list of quality levels by cloning a template element once per level, colouring the
 * current one, and wiring each clone's button to a confirm dialog. Confirming sets the level,
 * saves it to preferences and quits the app. Declining just hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Check Scroller set as well - put buttons in the same order as the scroller
/// </summary>
public class SettingsQualityScroller : MonoBehaviour {

	public GameObject scrollerElement;
	public Transform elementsHolder;


	public Color baseColor;
	public Color selectedColor;

	public MessageBoxInputPopup applyQualityDialog;
	
	// Use this for initialization
	void Start () {

		string[] names = QualitySettings.names;
		int selectedQuality = QualitySettings.GetQualityLevel();
		for (int i = 0; i < names.Length; i++)
		{				
			GameObject scrollerElementGO = GameObject.Instantiate(scrollerElement);
			scrollerElementGO.transform.SetParent(elementsHolder);

			var label = scrollerElementGO.GetComponent<TMPro.TextMeshProUGUI>();
			label.color = (i == selectedQuality) ? selectedColor : baseColor;
			label.text = names[i];

			var btn = scrollerElementGO.GetComponent<Button>();
			AddClickEvent(btn, i);
		}

		// The template is destroyed once the clones exist, so the list is built from it a single
		// time.
		GameObject.Destroy(scrollerElement);
		
	}

	/// <summary>
	/// Capturing index through this parameter gives each listener its own value; a lambda over the
	/// loop's i would share one variable and see its final value.
	/// </summary>
	void AddClickEvent(Button b, int index)
	{
		b.onClick.AddListener(() =>
		{
			SetQualityLevel(index);
		});
	}

	/// <summary>
	/// Both handlers are replaced on every call, so a yes applies only the most recently clicked
	/// level.
	/// </summary>
	public void SetQualityLevel(int i) {
		applyQualityDialog.onNoClick = (o, e) => {
			applyQualityDialog.gameObject.SetActive(false);
		};
		applyQualityDialog.onYesClick = (o, e) => {
			SetQualityLevelDo(i);
		};
		
		applyQualityDialog.gameObject.SetActive(true);
	}

	void SetQualityLevelDo(int i) {
		QualitySettings.SetQualityLevel(i, false);
		PlayerPrefs.SetInt("QualitySettings.QualityLevel", i);
		PlayerPrefs.Save();
		Application.Quit();
	}
}
