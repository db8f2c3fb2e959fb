/*
 * Does the same ad flow as a uGUI panel. ShowAd fills the image, title and description and fades a
 * CanvasGroup in with DOTween, and HideAd fades it out. Ads without an image fall back to a
 * default background. In HandleCustomAd, a "#" url that names no package is treated as a menu
 * screen name.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Holoville.HOTween;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class AdScriptHandlerUI : MonoBehaviour {
	public CanvasGroup adGroup;
	public Image adImage;
	public TMPro.TextMeshProUGUI title;
	public TMPro.TextMeshProUGUI description;
	public Texture2D defaultBackground;
	public ScreenHelper menu;
	public RectTransform rectTransform;
	private Vector2 _baseSize;

	public float FadeInTime = 0.3f;
	public float FadeOutTime = 0.3f;


	void Awake()
	{
		// Falls back to this object's own RectTransform when none is assigned in the inspector.
		if (rectTransform == null)
		{
			rectTransform = gameObject.GetComponent<RectTransform>();
		}
		_baseSize = rectTransform.rect.size;
	}

	public void ShowAd(AdData ad) {
		// The default is written into the ad itself, so later shows of the same ad reuse it.
		if (ad.image == null) {
			ad.image = defaultBackground;
		}
		// Builds a new sprite each call that covers the whole texture, with its pivot at the
		// center.
		adImage.sprite = Sprite.Create(ad.image,new Rect(0,0,ad.image.width,ad.image.height), new Vector2(0.5f, 0.5f));
		title.text = ad.title;
		description.text = ad.description;

		adGroup.DOFade (1f, FadeInTime);
	}

	public void HideAd() {
		adGroup.DOFade (0f, FadeOutTime);
	}

	PackageNames ParsePackage(string s) {
		try {
			return (PackageNames)System.Enum.Parse(typeof(PackageNames), s, true);
		} catch {
			return PackageNames.None;
		}
	}

	/// <summary>
	/// Uses the same rules as in AdScriptHandler: main-package ads show until bought, and expansion
	/// ads show only after the main package is bought.
	/// </summary>
	public void FilterAds(AdData ad) {
		if (ad.url.StartsWith("#")) {
			var package = ParsePackage(ad.url.Substring(1));
			if (package != PackageNames.None) {
				if (package == PackageNames.MainPackage) {
					ad.IsEnabled = !Registration.Instance.IsPurchase(package);
				} else {
					ad.IsEnabled = Registration.Instance.IsPurchase(PackageNames.MainPackage) &&
						!Registration.Instance.IsPurchase(package);
				}
			}
		}
	}

	public void HandleCustomAd(AdData ad) {
		if (ad.url.StartsWith("#")) {
			var package = ParsePackage(ad.url.Substring(1));
			if (package != PackageNames.None) {
				if (package == PackageNames.MainPackage) { 
					StoreScreenUI.prevScreen = "ad";
					StoreScreenUI.RecordPrevScreen(package, false);
					menu.LoadMenu("BuyMainPackageScreen");
				} else {
					StoreScreenUI.prevScreen = "ad";
					StoreScreenUI.RecordPrevScreen(package, false);
					BuyExpansionScreenUI.InitPackage = package;
					menu.LoadMenu("BuyExpansionScreenUI");
				}
			} else {
				// The text after "#" is passed straight to LoadMenu as a screen name; any
				// exception is logged instead of propagated.
				try {
					menu.LoadMenu (ad.url.Substring (1));
				} catch {
					QualeniaLogger.LogError (string.Format ("Invalid ad url '{0}'", ad.url));
				}
			}
		}
	}
}
