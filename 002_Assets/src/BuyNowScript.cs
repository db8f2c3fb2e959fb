/*
 * Runs the purchase screen for the main expansion, taking the Steam DLC route or the Unity IAP
 * route depending on the build. On Steam, Startup launches CheckForSteamPurchase, which waits
 * until the DLC is installed and then syncs it with the server. On other builds, InitUnityIap
 * registers the product and OnInitialized stores the controller and shows the price. A purchase
 * then goes BuyNow → BuyUnityIap → ProcessPurchase → RegisterAccountCoroutine, and the coroutine's
 * completer confirms the store transaction. mBuyEnabled is written only in SetStatus, which also
 * keeps the button text, status label and restore button in step.
 */
using System;
using System.Collections;
using com.belvaro;
using Steamworks;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

public class BuyNowScript : StartMenuScreen, IStoreListener
{
	public GuiButton buyButton;
	public GuiLabel statusText;
	public GuiButton restoreBtn;
	
	[NonSerialized]
	private bool mBuyEnabled;
	/// <summary>
	/// Null until OnInitialized; BuyUnityIap and the ProcessPurchase completer dereference it, so
	/// they rely on initialization having finished.
	/// </summary>
	private IStoreController mStoreController;
	/// <summary>
	/// Stays null on the Steam path and until OnInitialized; SetStatus and RestorePurchases both
	/// test it to decide whether restore is offered.
	/// </summary>
	private IAppleExtensions mAppleExtensions;

	/// <summary>
	/// DLC app id, used both for the install check and for opening the store page.
	/// </summary>
	private const uint STEAM_DLCID = (uint)438150;
	
	public string activeBtnStyle = "button";
	public string inactiveBtnStyle = "button_inactive";

	public void SetStatus(string msg, string stat, bool enabled)
	{
		buyButton.text = msg;
		statusText.text = stat;
		buyButton.ControlEnabled = enabled;
		mBuyEnabled = enabled;
		buyButton.guiStyleName = enabled ? activeBtnStyle : inactiveBtnStyle;
		// The restore button is usable only while buying is enabled and Apple extensions were
		// obtained.
		restoreBtn.enabled = mBuyEnabled && mAppleExtensions != null;
	}

	/// <summary>
	/// Not logged in: waits 0.1 s, then hands the receipt and completer to the register screen.
	/// Logged in: sends the receipt to the server through the network screen. On the reply it marks
	/// the main package purchased, records an analytics transaction and calls completer. The
	/// delegate's return string is handed back to PerformNetworkScript.
	/// </summary>
	public IEnumerator RegisterAccountCoroutine(RegisterMethod regmethod, string receipt, Action completer)
	{
		if (!OnlineInfoManager.Instance.IsLoggedIn) {
			yield return new WaitForSeconds(0.1f);
			OnlineRegisterScript.Init(regmethod, receipt, completer);
			PopAndPush("OnlineRegisterScreen", 1);

		} else {
			var www = OnlineInfoManager.Instance.getRegisterPurchaseWww("expansion", regmethod, receipt);
			PerformNetworkScript.Init("Registration", "Registering...", www, delegate(PerformNetworkScript script, string wtext)
			{
				Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
				Analytics.Transaction("mainexpansion", 4.99m, "USD");
				completer();
				return "b:3";
			}, true);
			base.LoadMenu("PerformNetworkScreen");
		}
	}

	void Start()
	{
		base.Start();
		
		Startup();
	}

	void Startup()
	{
		// Steam builds never initialize Unity IAP, so mStoreController and mAppleExtensions stay
		// null there.
		if (PlatformSpecificObject.IsSteamBuild)
		{
			StartCoroutine(CheckForSteamPurchase());
			SetStatus("BUY NOW", string.Empty, true);
		}
		else
		{
			InitUnityIap();
		}
	}

	public IEnumerator CheckForSteamPurchase()
	{
		// If customer already purchased product then skip this out otherwise wait till purchased
		while (!SteamApps.BIsDlcInstalled(new AppId_t(STEAM_DLCID)))
		{
			yield return null;
		}

		var www = OnlineInfoManager.Instance.GetSteamSyncDlc();
		PerformNetworkScript.Init("Registering Purchase", "Registering for " + OnlineInfoManager.Instance.PlayerName + "...",
			www, delegate(PerformNetworkScript script, string wtext)
		{

			return "b:3";
		}, false);
		base.LoadMenu("PerformNetworkScreen");
	}

	public void BuyNow()
	{
		if (!mBuyEnabled)
		{
			return;
		}

		// The previous screen is recorded before any store is opened, on both paths.
		StoreScreenUI.RecordPrevScreen(PackageNames.MainPackage, true);
		if (PlatformSpecificObject.IsSteamBuild)
		{
			if (Application.platform == RuntimePlatform.OSXPlayer)
			{
				// open in steam
				Application.OpenURL("steam://store/" + STEAM_DLCID);
			}
			else if (SteamUtils.IsOverlayEnabled()) 
			{
				// open on steam overlay on
				SteamFriends.ActivateGameOverlayToStore(new AppId_t(STEAM_DLCID), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
			}
			else 
			{
				// unfortunately not allowed
				Application.OpenURL("steam://store/" + STEAM_DLCID);
			}		
		}
		else
		{
			BuyUnityIap();
		}
	}

	public void RestorePurchases()
	{
	    if (mAppleExtensions != null)
	    {
	        // The callback ignores the result; restored transactions are delivered through
	        // ProcessPurchase like new ones.
	        mAppleExtensions.RestoreTransactions(_ => { });
	    }
	}

	void InitUnityIap()
	{
		var module = StandardPurchasingModule.Instance();
		module.useFakeStoreUIMode = FakeStoreUIMode.DeveloperUser;
		var builder = ConfigurationBuilder.Instance(module);
		
		// A single product id is mapped to a separate id per store; OnInitialized, ProcessPurchase
		// and BuyUnityIap all use the common id.
		builder.AddProduct("com.starrealms.mainexp", ProductType.NonConsumable, new IDs()
		{
			{"com.starrealms.mainexp.nonconsume", "AppleAppStore"},
			{"com.starrealms.mainexp", "GooglePlay"},
		});

		// The button stays disabled until OnInitialized or OnInitializeFailed replaces this
		// status.
		SetStatus("Initializing", string.Empty, false);
		UnityPurchasing.Initialize(this, builder);
	}
	

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		QualeniaLogger.LogError("Billing failed to initialize! " + error.ToString());
		SetStatus("Init failure", error.ToString(), false);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		var receipt = e.purchasedProduct.receipt;

		// Other product ids are left Pending and are never confirmed here.
		if (e.purchasedProduct.definition.id != "com.starrealms.mainexp")
		{
			QualeniaLogger.Log("Skipping purchase of " + e.purchasedProduct.definition.id);
			return PurchaseProcessingResult.Pending;
		}

		QualeniaLogger.Log("Purchase receipt " + receipt);
        // Android registers with the google method; every other platform uses ios.
        var regmethod = (Application.platform == RuntimePlatform.Android) ? RegisterMethod.google : RegisterMethod.ios;
		StartCoroutine(RegisterAccountCoroutine(regmethod, receipt, delegate()
		{
			QualeniaLogger.Log("Confirmed purchase " + e.purchasedProduct.definition.id);
			mStoreController.ConfirmPendingPurchase(e.purchasedProduct);
		}));

		// Returning Pending keeps the transaction open until the completer calls
		// ConfirmPendingPurchase, which happens only after the server registration succeeds.
		return PurchaseProcessingResult.Pending;
	}
	
	public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
	{
		SetStatus("Buy failed", r.ToString(), false);
	}


	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
        mAppleExtensions = extensions.GetExtension<IAppleExtensions>();
		string localizedPriceString =
			controller.products.WithID("com.starrealms.mainexp").metadata.localizedPriceString;
		
		
		// Enabling happens before mStoreController is stored, but both run in the same call, so no
		// BuyNow can slip in between.
		SetStatus(localizedPriceString, string.Empty, true);
		
		mStoreController = controller;
	}

	public void BuyUnityIap()
	{
		mStoreController.InitiatePurchase("com.starrealms.mainexp", string.Empty);
		// The button stays disabled; only OnPurchaseFailed resets the status here.
		SetStatus("Buying", "Please Wait...", false);
	}
}
