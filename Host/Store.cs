// The store's screens in the menu scene, each under the name the code pushes it by: the store with a tile
// for each package and an ad, the expansion buy screen, the main package's buy screen and the page of Steam
// purchases, each with the buttons that call the screen's methods. The menu scene calls AddScreens.
using qualenia.uxml;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.MainMenu;

namespace Host {
    public static class Store {
        // what the store offers; an expansion needs the main package first
        static readonly PackageNames[] Packages = {
            PackageNames.MainPackage, PackageNames.GambitsExpansion, PackageNames.CrisisBasesAndShips, PackageNames.CrisisEvents,
            PackageNames.CrisisFleets, PackageNames.CrisisHeroes, PackageNames.ColonyWars, PackageNames.CosmicExpansion,
            PackageNames.UnitedAssault, PackageNames.UnitedCommand, PackageNames.UnitedHeroes, PackageNames.UnitedMissions,
        };

        public static void AddScreens(GameObject parent, WwwCallSettings settings) {
            var store = MainMenu.Screen<StoreScreenUI>(parent, "StoreScreenUI");
            store.getPurchasesCall = Child(store.gameObject, "GetPurchasesCall").AddComponent<WwwCall>();
            store.getPurchasesCall.settings = settings;
            store.getPurchasesCall.endpoint = "/account/purchases";
            store.messagePopup = Popup(store.gameObject, "MessagePopup");
            store.loginPrompt = Child(store.gameObject, "LoginPrompt", false);
            Button(store.loginPrompt, "Close", store.HideLoginPrompt);
            store.buyCreditsButton = Button(store.gameObject, "BuyCreditsButton", store.GoToCreditsScreen);
            Button(store.gameObject, "RestoreButton", store.RestorePurchases);
            Button(store.gameObject, "BackButton", store.GoBack);
            foreach (var package in Packages) {
                var tile = Child(store.gameObject, package.ToString()).AddComponent<StoreButtonManager>();
                tile.gameObject.AddComponent<Button>().onClick.AddListener(tile.Clicked);
                tile.storeScreenUI = store;
                tile.expansionInfo = new StoreExpansionInfo {
                    expansionName = package,
                    lockType = package == PackageNames.MainPackage ? PackageNames.None : PackageNames.MainPackage
                };
            }
            AddAd(store.gameObject, store);

            var buy = MainMenu.Screen<BuyExpansionScreenUI>(parent, "BuyExpansionScreenUI");
            buy.buyButton = Button(buy.gameObject, "BuyButton", buy.BuyNow);
            // a purchase made elsewhere is restored by its code
            buy.restoreBtn = Button(buy.gameObject, "RestoreButton", buy.RegistrationCode);
            Button(buy.gameObject, "BackButton", buy.GoBack);
            var ad = Child(buy.gameObject, "Ad");
            var graphic = Child(ad, "Graphic");
            buy.ads = new[] {
                new BuyExpansionScriptAd {
                    header = Child(ad, "Header").AddComponent<TextMeshProUGUI>(),
                    graphic = graphic.AddComponent<Image>(),
                    fitter = graphic.AddComponent<AspectRatioFitter>(),
                    text = Child(ad, "Text").AddComponent<TextMeshProUGUI>()
                }
            };

            // the old IMGUI screen
            var main = MainMenu.Screen<BuyNowScript>(parent, "BuyMainPackageScreen");
            var go = main.gameObject;
            main.buyButton = ImguiButton(go, "BuyButton", string.Empty, go, "BuyNow");
            main.statusText = Child(go, "StatusText").AddComponent<GuiLabel>();
            main.restoreBtn = ImguiButton(go, "RestoreButton", "Restore Purchases", go, "RestorePurchases");
            ImguiButton(go, "BackButton", "Back", go, "GoBack");

            AddCredits(parent, settings);
        }

        // The page of Steam purchases that the store's credits button opens: the server writes it, each purchase
        // a SteamIapButton made from the template, whose OK after the answer loads the page again.
        static void AddCredits(GameObject parent, WwwCallSettings settings) {
            var screen = MainMenu.Screen<ScreenHelper>(parent, "BuyCreditsScreen");
            var go = screen.gameObject;
            Button(go, "BackButton", screen.GoBack);
            var browser = go.AddComponent<UxmlBrowser>();
            go.AddComponent<SteamIapUxmlProcessor>();
            browser.pageCall = Call(go, "/Steam/Store", settings);
            browser.content = Child(go, "Content").transform;
            // the templates wait in a hidden holder
            var purchase = Child(Child(go, "Templates", false), "SteamIapButton").AddComponent<SteamIapButton>();
            purchase.gameObject.AddComponent<Button>().onClick.AddListener(purchase.StartPurchase);
            purchase.callSettings = settings;
            purchase.browser = browser;
            purchase.UiBlocker = Child(purchase.gameObject, "UiBlocker", false);
            purchase.SteamMessage = Child(purchase.UiBlocker, "SteamMessage").AddComponent<TextMeshProUGUI>();
            purchase.OkButton = Button(purchase.UiBlocker, "OkButton", purchase.OkButtonPressed);
            browser.elementPrefabs = new[] { purchase.gameObject };
        }

        // An ad for the packages not owned, leading to their buy screens from the screen it is on.
        public static void AddAd(GameObject screen, ScreenHelper menu) {
            var ad = Child(screen, "Ad");
            var handler = ad.AddComponent<AdScriptHandlerUI>();
            handler.menu = menu;
            handler.adGroup = ad.AddComponent<CanvasGroup>();
            handler.adGroup.alpha = 0;
            ad.AddComponent<Button>();
            ad.AddComponent<AdManager>();
        }
    }
}
