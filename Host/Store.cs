// The store's screens in the menu scene, each under the name the code pushes it by: the store with a tile
// for each package and an ad, the expansion buy screen and the main package's buy screen. The menu scene
// calls AddScreens.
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
            store.messagePopup = Child(store.gameObject, "MessagePopup", false).AddComponent<MessageBoxInputPopup>();
            store.loginPrompt = Child(store.gameObject, "LoginPrompt", false);
            foreach (var package in Packages) {
                var tile = Child(store.gameObject, package.ToString()).AddComponent<StoreButtonManager>();
                tile.storeScreenUI = store;
                tile.expansionInfo = new StoreExpansionInfo {
                    expansionName = package,
                    lockType = package == PackageNames.MainPackage ? PackageNames.None : PackageNames.MainPackage
                };
            }
            AddAd(store.gameObject, store);

            var buy = MainMenu.Screen<BuyExpansionScreenUI>(parent, "BuyExpansionScreenUI");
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

            // the old IMGUI screen: its widgets draw with one skin
            var main = MainMenu.Screen<BuyNowScript>(parent, "BuyMainPackageScreen");
            main.skin = new GUISkin();
            main.buyButton = Child(main.gameObject, "BuyButton").AddComponent<GuiButton>();
            main.statusText = Child(main.gameObject, "StatusText").AddComponent<GuiLabel>();
            main.restoreBtn = Child(main.gameObject, "RestoreButton").AddComponent<GuiButton>();
            main.buyButton.skin = main.statusText.skin = main.restoreBtn.skin = main.skin;
        }

        // An ad for the packages not owned, leading to their buy screens from the screen it is on.
        public static void AddAd(GameObject screen, ScreenHelper menu) {
            var ad = Child(screen, "Ad");
            var handler = ad.AddComponent<AdScriptHandlerUI>();
            handler.menu = menu;
            handler.adGroup = ad.AddComponent<CanvasGroup>();
            handler.adGroup.alpha = 0;
            ad.AddComponent<AdManager>();
        }
    }
}
