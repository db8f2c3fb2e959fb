using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Stand-in for the ad service that calls the ad handler beside it (AdScriptHandlerUI's FilterAds, ShowAd,
// HideAd): an ad for each package the game offers, made from its buy screen, shown while the handler lets it
// through; a click on the ad's button goes to the handler's HandleCustomAd.
public class AdManager : MonoBehaviour
{
	public float showTime = 8f;

	List<AdData> mAds = new List<AdData>();
	AdData mCurrent = null;

	void Awake()
	{
		foreach (PackageNames package in Enum.GetValues(typeof(PackageNames)))
		{
			bool available;
			var config = Resources.Load<TextAsset>("buyscreens/" + package);
			if (config == null || !StarRealmsPackageAvailability.IsAvailable.TryGetValue(package, out available) || !available)
			{
				continue;
			}
			var info = new BuyExpansionInfo(config.text);
			var ad = new AdData { url = "#" + package, title = info.title };
			if (info.ads.Length > 0)
			{
				ad.image = Resources.Load<Texture2D>(info.ads[0].graphic);
				ad.description = info.ads[0].text1;
			}
			mAds.Add(ad);
		}
		GetComponent<Button>().onClick.AddListener(() =>
		{
			if (mCurrent != null)
			{
				SendMessage("HandleCustomAd", mCurrent);
			}
		});
	}

	void OnEnable()
	{
		mCurrent = null;
		StartCoroutine(TurnAds());
	}

	IEnumerator TurnAds()
	{
		// the handler starts first
		yield return null;
		while (true)
		{
			NextAd();
			yield return new WaitForSeconds(showTime);
		}
	}

	public void NextAd()
	{
		foreach (var ad in mAds)
		{
			ad.IsEnabled = true;
			SendMessage("FilterAds", ad, SendMessageOptions.DontRequireReceiver);
		}
		var shown = mAds.FindAll(ad => ad.IsEnabled);
		var next = shown.Count == 0 ? null : shown[(shown.IndexOf(mCurrent) + 1) % shown.Count];
		if (next == null)
		{
			if (mCurrent != null)
			{
				SendMessage("HideAd");
			}
		}
		else if (next != mCurrent)
		{
			SendMessage("ShowAd", next);
		}
		mCurrent = next;
	}
}
