/*
 * Shows one chapter tile. Assigning Chapter redraws the tile and hides it when the value is null,
 * and a click passes the chapter to the chapter selection screen.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ChapterManager : MonoBehaviour {
	public SelectChapterScreenUI chapterScreenManager;
	public Image chapterImage;
	public AspectRatioFitter fitter;
	public Image chapterFrame;
	public TextMeshProUGUI label;
	public GameObject lockObject;
	public Color lockedColor;
	public Color availableColor;

	CampaignChapter _chapter;
	public CampaignChapter Chapter
	{
		get 
		{
			return _chapter;
		}
		set
		{
			_chapter = value;
			Refresh();
		}
	}

	public void OnClick()
	{
		chapterScreenManager.LoadChapter(_chapter);
	}

	/// <summary>
	/// Loads the sprite from Resources at "cutscene/" + name. Locked chapters tint only the image
	/// with lockedColor; the frame keeps availableColor in both cases.
	/// </summary>
	void Refresh()
	{
		if (_chapter == null)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
		
		// Refresh the Image
		chapterImage.sprite = Resources.Load<Sprite>("cutscene/" + _chapter.name);
		fitter.aspectRatio = _chapter.aspectRatio;

		if (_chapter.isLocked)
		{
			chapterImage.color = lockedColor;
			chapterFrame.color = availableColor;
		}
		else
		{
			chapterImage.color = availableColor;
			chapterFrame.color = availableColor;
		}
		
		label.text = _chapter.text;
		lockObject.SetActive(_chapter.isLocked);
	}
}
