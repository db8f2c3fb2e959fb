/*
 * Drives one store tile per package. `Start` sets the borders, checkmark, name color, price and
 * lock message from purchase state, loading the price from a text resource named after the
 * package. `Clicked` sends unpurchased packages to a buy screen, but refuses expansions until the
 * main package is owned. Clicking an owned package does nothing beyond the click sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



public class StoreButtonManager : MonoBehaviour
{
    public StoreScreenUI storeScreenUI;
    public StoreExpansionInfo expansionInfo;
    public GameObject borderBought;
    public GameObject borderBuy;
    public GameObject checkmark;
    public TextMeshProUGUI priceLabel;
    public TextMeshProUGUI packName;
    public TextMeshProUGUI packLockedMessage;
    public Color boughtColor;
    public Color buyColor;

    public bool IsPurchased
    {
        get { return Registration.Instance.IsPurchase(expansionInfo.expansionName); }
    }

    /// <summary>
    /// A lock type of `None` never locks. Otherwise the tile is locked until the lock package is
    /// purchased.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            if (expansionInfo.lockType == PackageNames.None) return false;
            return !Registration.Instance.IsPurchase(expansionInfo.lockType);
        }
    }

    private void Start()
    {
        var iP = IsPurchased;
        borderBought.SetActive(iP);
        checkmark.SetActive(iP);
        borderBuy.SetActive(!iP);
        // The price shows only for unbought packages, and only when the main package is owned or
        // this tile is the main package. An expansion viewed without the main package shows no
        // price.
        priceLabel.gameObject.SetActive(!iP && (Registration.Instance.IsPurchase(PackageNames.MainPackage) ||
            expansionInfo.expansionName == PackageNames.MainPackage));

        if (iP)
        {
            packName.color = boughtColor;
        }
        else
        {
            packName.color = buyColor;
            if (expansionInfo.expansionName != PackageNames.None)
            {
                // The resource path uses the enum name. For example, `ColonyWars` loads
                // `buyscreens/ColonyWars`.
                var path = $"buyscreens/{expansionInfo.expansionName}";
                var configText = Resources.Load<TextAsset>(path).text;
                var data = new BuyExpansionInfo(configText);
                priceLabel.text = $"{data.paypalPrice} USD";
            }
        }
        packLockedMessage.gameObject.SetActive(IsLocked);

        // A new way to lock buttons - manually
        if (expansionInfo.expansionName == PackageNames.None)
        {
            packLockedMessage.gameObject.SetActive(true);
        }
    }

    public void Clicked()
    {
        com.belvaro.SoundEffectsController.Instance.PlayEffect(SoundEffectName.Click);
        
        if (!IsPurchased)
        {
            // An expansion clicked without the main package shows a popup whose single button only
            // hides it. This returns before any source is recorded or screen loaded.
            if (expansionInfo.expansionName != PackageNames.MainPackage && !Registration.Instance.IsPurchase(PackageNames.MainPackage))
            {
                storeScreenUI.messagePopup.InitUI("You need to purchase the full version before you can purchase expansions.", "OK", qualenia.Functional.Option.None<string>());
                storeScreenUI.messagePopup.onYesClick = new EventHandler((o, e) =>
                {
                    storeScreenUI.messagePopup.gameObject.SetActive(false);
                });
                storeScreenUI.messagePopup.gameObject.SetActive(true);
                return;
            }

            // Set before `RecordPrevScreen`, which reads it as the source.
            StoreScreenUI.prevScreen = "store";
            StoreScreenUI.RecordPrevScreen(expansionInfo.expansionName, false);
            if (expansionInfo.expansionName == PackageNames.MainPackage)
            {
                storeScreenUI.LoadMenu("BuyMainPackageScreen");
            }
            else
            {
                BuyExpansionScreenUI.InitPackage = expansionInfo.expansionName;
                storeScreenUI.LoadMenu("BuyExpansionScreenUI");
            }
        }
    }
}
