/*
 * Runs a start-menu purchase screen for one expansion package, drawn with GuiButton and GuiLabel
 * controls. Start reads buyscreens/ plus InitPackage, fills the fields, ad headers and texts from
 * the parsed info, then sets the button state. Startup runs only for an unowned package, a
 * logged-in player and an owned main package. It then either polls Steam for the DLC or
 * initializes Unity IAP with this object as the listener. A receipt from ProcessPurchase, or from
 * a duplicate-transaction failure, is registered through the network screen, whose success
 * callback marks the package bought and confirms the pending store purchase.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using com.belvaro;

public class BuyExpansionScript : StartMenuScreen, IStoreListener
{

    /// <summary>
    /// Static so the package can be chosen before the scene loads; Start copies it into package and
    /// uses its name as the resource file name.
    /// </summary>
    public static PackageNames InitPackage = PackageNames.GambitsExpansion;


    // references to GameObjects
    public GuiButton buyButton;
    public GuiLabel  statusText;
    public GuiButton restoreBtn;

    /// <summary>
    /// Written only by SetStatus; BuyNow ignores clicks while it is false.
    /// </summary>
    [NonSerialized]
    bool              mBuyEnabled        = false;
    [NonSerialized]
    bool              mBuyFullGameEnabled = false;
    [NonSerialized]
    BuyExpansionInfo  mBuyInfo           = null;

    // values loaded from Resources/buyscreens
    public string      railsPurchase      = null;
    public string      iosSku             = null;
    public string      androidSku         = null;
    public string      paypalUrl          = null;
    /// <summary>
    /// Style names are swapped onto the button by SetStatus according to whether buying is enabled.
    /// </summary>
    public string      activeBtnStyle     = "button";
    public string      inactiveBtnStyle   = "button_inactive";
    /// <summary>
    /// Shown unchanged on the Steam button after Start loads it from the file; Unity IAP builds
    /// show the store price instead.
    /// </summary>
    public String      paypalPrice        = "$3.99";
    public PackageNames package           = 0;
    public String      packageName        = null;

    public GuiLabel title;

    /// <summary>
    /// Null until OnInitialized stores the store controller; purchase and confirmation calls depend
    /// on it.
    /// </summary>
    IStoreController mStoreController = null;

    /// <summary>
    /// Must hold at least as many slots as the loaded file lists ads, since Start indexes by that
    /// count.
    /// </summary>
    public BuyExpansionScriptAd[] ads = null;


    /// <summary>
    /// Updates the caption, status, enabled flag, mBuyEnabled and style together, so the button's
    /// look and behaviour always match.
    /// </summary>
    public void SetStatus(string msg, string stat, bool enabled)
    {
        buyButton.text          = msg;
        statusText.text         = stat;
        buyButton.ControlEnabled = enabled;
        mBuyEnabled             = enabled;
        buyButton.guiStyleName  = enabled ? activeBtnStyle : inactiveBtnStyle;
    }

    /// <summary>
    /// Keeps digits and dots and parses with invariant culture, e.g. "$3.99" becomes 3.99; a string
    /// with no digits makes decimal.Parse throw.
    /// </summary>
    private decimal decimalPrice()
    {
        // remove currency characters, e.g. $, EU, YEN
        String amt = Regex.Replace(paypalPrice, @"[^0-9.]", string.Empty); 

        return decimal.Parse(amt, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Registers the purchase coroutine
    /// </summary> 
    public IEnumerator RegisterPurchaseCoroutine(RegisterMethod method, string receipt, 
                                                 UnityEngine.Purchasing.Product product)
    {
        // The 0.1 s wait lets the calling store callback return first, so registration and the
        // menu change run on a later frame.
        yield return new WaitForSeconds(0.1f);

        RegisterPurchase(method, receipt, product);
    }

    /// <summary>
    /// Registers the purchase
    /// </summary> 
	public void RegisterPurchase(RegisterMethod   regmethod, string receipt, 
                                 UnityEngine.Purchasing.Product product)
    {
		WWW www = OnlineInfoManager.Instance.getRegisterPurchaseWww (railsPurchase, regmethod, receipt);

        // On success the package is marked bought locally, and the store purchase is confirmed
        // only when a product was passed; "b:2" is returned to PerformNetworkScript unchanged.
        PerformNetworkScript.Init("Registering Purchase...", 
                            "Registering for " + OnlineInfoManager.Instance.PlayerName, 
                             www, (script, wtext) => 
                             {
                                Registration.Instance.SetPurchased(package, true);
                                if (product != null)
                                {
                                    QualeniaLogger.Log("Confirmed purchase " + product.definition.id);
                                    mStoreController.ConfirmPendingPurchase(product);
                                }
                                return "b:2";
                            }, 
                            true);

        // Switches to the network screen, which runs the request and later calls the callback
        // above.
        LoadMenu("PerformNetworkScreen");
    }

    /// <summary>
    /// Opens the code-entry screen with this package's purchase key and header, but only for a
    /// logged-in player; otherwise nothing happens.
    /// </summary>
    public void RegistrationCode()
    {
        if (OnlineInfoManager.Instance.IsLoggedIn)
        {
            InitArgs.Set(typeof(OnlineExpansionCodeScript), new Hashtable {
                                                            { "package",       package },
                                                            { "railsPurchase", railsPurchase },
                                                            { "header",       "Register " + packageName },
                                                            });

            LoadMenu("OnlineExpansionCodeScreen");
        }
    }

    /// <summary>
    /// Example: ("A", "B") gives "• A\n• B", and an empty or null second line gives just "• A".
    /// </summary>
    private string fmt_text(string s1, string s2)
    {
        string temp = (string.IsNullOrEmpty(s2) ? string.Empty : "\n• " + s2);
        return "• " + s1 + temp;
    }

    private void Start()
    {
        base.Start();

        string level_url = "buyscreens/" + InitPackage;
        QualeniaLogger.Log("Loading " + level_url);
        // A wrong InitPackage name makes Resources.Load return null, and reading .text then
        // throws.
        String level_text = Resources.Load<TextAsset>(level_url).text;
        BuyExpansionInfo info = new BuyExpansionInfo(level_text);
        mBuyInfo = info;

		this.package          = InitPackage;
		this.packageName      = info.title;
		this.iosSku           = info.iosSku;
		this.androidSku       = info.androidSku;
		this.paypalUrl        = info.paypalUrl;
        this.paypalPrice      = info.paypalPrice;
        this.railsPurchase    = info.railsPurchase;

		// Only the header and bullet text are filled for each ad slot here.
		for (int i = 0; i < info.ads.Length; i++)
		{
			ads [i].header.text = info.ads [i].header;
			ads [i].text.text = fmt_text(info.ads [i].text1, info.ads [i].text2);

		}

		title.text = "Buy " + packageName;

		// Checks run in order: already bought, then logged in, then main package owned; only when
		// all three pass does Startup begin a store.
		if (Registration.Instance.IsPurchase(package))
        {
            SetStatus("Already Bought", string.Empty, false);
        }
        else if (!OnlineInfoManager.Instance.IsLoggedIn)
        {
            SetStatus("Please Login To Buy", string.Empty, false);
        }
        else if (!Registration.Instance.IsPurchase(PackageNames.MainPackage))
        {
            // The flag is set, but the button remains disabled with a prompt.
            mBuyFullGameEnabled = true;
            SetStatus("Buy the Full Game First", string.Empty, false);
		}
		else
        {
            Startup();
		}
    }

	void Startup()
	{
		// On Steam the button is enabled immediately with the file's price, and a coroutine
		// watches for the DLC.
		if (PlatformSpecificObject.IsSteamBuild)
        {
            SetStatus("Buy for " + OnlineInfoManager.Instance.PlayerName 
                                 + " " + this.paypalPrice, string.Empty, true);
            StartCoroutine(CheckForSteamPurchase());
		}
        else
        {
            InitUnityIap();
		}
	}

    /// <summary>
    /// Sees if there is an active Steamwork purchase
    /// </summary> 
    public IEnumerator CheckForSteamPurchase()
    {

        // The app ID string from the file must parse as an unsigned 32-bit number, or
        // Convert.ToUInt32 throws.
        Steamworks.AppId_t steamAppId = new Steamworks.AppId_t(Convert.ToUInt32(mBuyInfo.steamAppId));
        // Polls once per frame; when the DLC appears it starts one sync request and exits. The
        // callback just reports success and does not touch Registration.
        while (true)
        {
            if (Steamworks.SteamApps.BIsDlcInstalled(steamAppId))
            {
                PerformNetworkScript.Init("Registering Purchase", 
                                          "Registering for " + OnlineInfoManager.Instance.PlayerName + "...", 
                                          OnlineInfoManager.Instance.GetSteamSyncDlc(), 
                                          (PerformNetworkScript script, string wtext) 
                                             => {return PerformNetworkScript.NETWORK_SUCCESS;}, false);
                LoadMenu("PerformNetworkScreen");
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Buys UI
    /// </summary> 
    public void BuyNow()
    {
        if (!mBuyEnabled)
        {
            return;
        }

        // Saves this package as the screen to come back to before leaving for a store.
        StoreScreenUI.RecordPrevScreen(package, true);

        if (PlatformSpecificObject.IsSteamBuild)
        {
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                Application.OpenURL("steam://store/" + mBuyInfo.steamAppId);
            }
            else if (Steamworks.SteamUtils.IsOverlayEnabled())
            {
                Steamworks.SteamFriends.ActivateGameOverlayToStore(new Steamworks.AppId_t(Convert.ToUInt32(mBuyInfo.steamAppId)), Steamworks.EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
            }
            else
            {
                Application.OpenURL("steam://store/" + mBuyInfo.steamAppId);
            }
        }
        else
        {
            BuyUnityIap();
        }
    }

    void InitUnityIap()
    {
        var module = StandardPurchasingModule.Instance();
        module.useFakeStoreUIMode     = FakeStoreUIMode.DeveloperUser;
        var builder = ConfigurationBuilder.Instance (module);
        // A single non-consumable product; its generic ID railsPurchase maps to iosSku for the
        // Apple store and androidSku for Google Play.
        builder.AddProduct (railsPurchase, ProductType.NonConsumable, new IDs {
                                                                             { iosSku,     AppleAppStore.Name },
                                                                             { androidSku, GooglePlay.Name },});
        // Buying stays disabled until initialization succeeds or fails.
        SetStatus("Initializing", string.Empty, false);
        UnityPurchasing.Initialize (this, builder);
    }

    public void OnInitializeFailed (InitializationFailureReason error)
    {
        QualeniaLogger.LogError ("Billing failed to initialize! " + error.ToString());
        SetStatus("Init failure", error.ToString(), false);
    }

    public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
    {
        // Purchases of other products are returned as Pending without confirmation, so the store
        // keeps them for later delivery.
        if (e.purchasedProduct.definition.id != railsPurchase)
        {
            QualeniaLogger.Log("Skipping purchase of " + e.purchasedProduct.definition.id);
            return PurchaseProcessingResult.Pending;
        }

        string recipt = e.purchasedProduct.receipt;
        QualeniaLogger.Log("Purchase receipt received for " + e.purchasedProduct.definition.id);

        // Android uses PlayStore; all other platforms are registered with the PayPal method.
        RegisterMethod regmethod = (Application.platform == RuntimePlatform.Android)
                                 ? RegisterMethod.PlayStore : RegisterMethod.PayPal;

        StartCoroutine(RegisterPurchaseCoroutine(regmethod, recipt, e.purchasedProduct));

        // Return Pending, if we will be confirming receipt asynchronously or Complete if we will not be.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed (UnityEngine.Purchasing.Product item, PurchaseFailureReason r)
    {
        // A duplicate transaction means the store says the item is already owned. Its receipt is
        // registered like a fresh purchase so the server and the local flag catch up.
        if (r == PurchaseFailureReason.DuplicateTransaction)
        {
            // The status is set before the product ID check, so even another product's duplicate
            // shows "Already Bought".
            SetStatus("Already Bought", "Duplicate Transaction", false);
            if (item.definition.id != railsPurchase)
            {
                QualeniaLogger.Log("Skipping purchase of " + item.definition.id);
                return;
            }

            string recipt = item.receipt;
            QualeniaLogger.Log("Purchase receipt received for " + item.definition.id);

            RegisterMethod regmethod = (Application.platform == RuntimePlatform.Android)
                                       ? RegisterMethod.PlayStore : RegisterMethod.PayPal;

            StartCoroutine(RegisterPurchaseCoroutine(regmethod, recipt, item));

        }
        else
        {
            // Any other reason leaves the button disabled, with the reason shown as the status.
            SetStatus("Buy failed", r.ToString(), false);
        }
    }

    // Called once Unity IAP has initialized
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // The localized price string comes from the store's product metadata for railsPurchase.
        string price = controller.products.WithID(railsPurchase).metadata.localizedPriceString;
        SetStatus("Buy for " + OnlineInfoManager.Instance.PlayerName + " " + price, string.Empty, true);
        mStoreController = controller;
    }

    public void BuyUnityIap()
    {
        // The button is disabled right after the request so it cannot be pressed twice; the
        // outcome returns through ProcessPurchase or OnPurchaseFailed.
        mStoreController.InitiatePurchase(railsPurchase, string.Empty);
        SetStatus("Buying", "Please Wait...", false);
    }


  


}
