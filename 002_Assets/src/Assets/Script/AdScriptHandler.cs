/*
 * Shows and hides an ad button by tweening its GuiColor with HOTween, and links ads whose url
 * starts with "#" to store screens. The text after "#" is parsed case-insensitively as a
 * PackageNames value. FilterAds uses that value to enable an ad only for content not yet bought.
 * HandleCustomAd records the previous screen and opens the matching purchase screen through the
 * start menu.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Holoville.HOTween;
using System;

public class AdScriptHandler : MonoBehaviour {

	public GuiImage adButton;
    public StartMenuScreen menu;

    public float FadeInTime = 0.3f;
    public float FadeOutTime = 0.3f;
    
	public void ShowAd(AdData ad) {
		adButton.texture = ad.image;
		HOTween.To(adButton, this.FadeInTime, "GuiColor", Color.white);
	}

	public void HideAd() {
        HOTween.To(adButton, this.FadeOutTime, "GuiColor", Color.clear);
	}
        
    /// <summary>
    /// Any name that fails to parse becomes None, so the callers leave such ads untouched.
    /// </summary>
    PackageNames ParsePackage(string s) {
        try {
            return (PackageNames)System.Enum.Parse(typeof(PackageNames), s, true);
        } catch {
            return PackageNames.None;
        }
    }

    public void FilterAds(AdData ad) {
        if (ad.url.StartsWith("#")) {
            var package = ParsePackage(ad.url.Substring(1));
            if (package != PackageNames.None) {
                // A main-package ad stays visible until it is bought. An expansion ad shows only
                // once the main package is owned and that expansion is not.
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
					// The package is set before the screen loads so the expansion screen opens on
					// the right item.
					BuyExpansionScreenUI.InitPackage = package;
					menu.LoadMenu("BuyExpansionScreenUI");
				}
			}
		}
	}
}
