/*
 * Drives the store, buy screens, ad and credits purchase from the main menu against a
 * StubServer.GameServer. xUnit builds a new StoreTests instance for each test, so each one gets
 * its own server, cleared PlayerPrefs and a freshly started menu, and Dispose undoes all three.
 * Ownership is set directly on Registration.Instance. Logging in registers an account on the
 * server and waits for OnlineInfoManager. Every purchase the server handles is declined, so each
 * test checks what the screens show and that nothing ends up owned.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests {
    // The store from the main menu, against the server stand-in; nothing is owned unless a test says so.
    public class StoreTests : IDisposable {
        readonly StubServer.GameServer server = StubServer.GameServer.Start(0);

        public StoreTests() {
            PlayerPrefs.DeleteAll();
            // The main menu reads the server address from this environment variable, so it must be
            // set before Menu.Start.
            Environment.SetEnvironmentVariable(Host.MainMenu.ServerSetting, server.BaseUrl);
            Menu.Start();
        }

        public void Dispose() {
            PlayerPrefs.DeleteAll();
            // The variable is cleared so a later test class does not talk to a server that has
            // already stopped.
            Environment.SetEnvironmentVariable(Host.MainMenu.ServerSetting, null);
            server.Dispose();
        }

        // the screen shows and has started
        static bool At(string name) {
            var shown = Menu.To(name);
            // One Engine.Step after the screen shows lets its start-up code run before the test
            // reads it.
            Engine.Step();
            return shown;
        }

        static bool OwnsAnything() {
            // PackageNames.None is skipped because it is not a package that can be owned.
            return Enum.GetValues(typeof(PackageNames)).Cast<PackageNames>().Any(p => p != PackageNames.None && Registration.Instance.IsPurchase(p));
        }

        void LogIn(string name) {
            string error;
            // The account must exist on the server before the login request is sent.
            server.Store.Register(name, "secret", string.Empty, out error);
            OnlineInfoManager.Instance.getLoginWww(name, "secret");
            // Login is asynchronous, so the test ticks up to 10 until it completes.
            Assert.True(Board.Tick(() => OnlineInfoManager.Instance.IsLoggedIn, 10));
        }

        [Fact]
        public void TheStoreListsEachPackageWithItsPriceAndTheMainPackageComesFirst() {
            Menu.Click("Store");
            Assert.True(At("StoreScreenUI"));
            var store = Menu.Screen<StoreScreenUI>();
            var tiles = store.GetComponentsInChildren<StoreButtonManager>();
            // The store shows 12 package tiles. None is owned at first, so each has its buy border
            // and no checkmark.
            Assert.Equal(12, tiles.Length);
            foreach (var tile in tiles) {
                var isMain = tile.expansionInfo.expansionName == PackageNames.MainPackage;
                Assert.True(tile.borderBuy.activeSelf);
                Assert.False(tile.checkmark.activeSelf);
                // Every tile holds a price, but only the main package shows one; the others show
                // the locked message until the full version is owned.
                Assert.Equal(isMain ? "4.99 USD" : "3.99 USD", tile.priceLabel.text);
                Assert.Equal(isMain, tile.priceLabel.gameObject.activeSelf);
                Assert.Equal(!isMain, tile.packLockedMessage.gameObject.activeSelf);
            }
            Assert.True(store.creditsLockDescription.activeSelf);
            Assert.False(store.buyCreditsButton.interactable);

            // An expansion clicked without the main package only brings up a popup, and closing it
            // leaves the store on screen.
            Menu.Click("ColonyWars");
            Assert.True(store.messagePopup.gameObject.activeSelf);
            Assert.Equal("You need to purchase the full version before you can purchase expansions.", store.messagePopup.titleText.text);
            Menu.Click("Yes");
            Assert.False(store.messagePopup.gameObject.activeSelf);
            Assert.True(Menu.Showing("StoreScreenUI"));

            Menu.Click("MainPackage");
            Assert.True(At("BuyMainPackageScreen"));
        }

        [Fact]
        public void BuyingTheMainPackageEndsUnpaidAndOwnsNothing() {
            // Pass and play without the main package leads to its buy screen.
            Menu.Click("PassAndPlay");
            Assert.True(At("BuyMainPackageScreen"));
            var buy = Menu.Screen<BuyNowScript>();
            // The buy button is enabled only after the screen is ready, so the test waits up to 10
            // ticks.
            Assert.True(Board.Tick(() => buy.buyButton.ControlEnabled, 10));

            Board.Click(buy.buyButton);
            Assert.True(Board.Tick(() => buy.buyButton.text == "Buy failed", 10));
            Assert.Equal("PaymentDeclined", buy.statusText.text);
            Assert.False(OwnsAnything());
        }

        [Fact]
        public void BuyingAnExpansionAsksToLogInFirstThenEndsUnpaid() {
            Menu.Click("Store");
            Assert.True(At("StoreScreenUI"));
            // Ownership is set after the store has opened, and the expansion tile still opens its
            // buy screen.
            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            Menu.Click("CrisisEvents");
            Assert.True(At("BuyExpansionScreenUI"));
            var buy = Menu.Screen<BuyExpansionScreenUI>();
            Assert.Equal("Buy Events", buy.title.text);
            Assert.Equal("Please Login To Buy", buy.buyButtonLabel.text);
            // Without a login the buy button is disabled and its label asks the player to log in.
            Assert.False(buy.buyButton.interactable);
            Menu.Click("BackButton");
            Assert.True(At("StoreScreenUI"));

            LogIn("buyer");
            Menu.Click("CrisisEvents");
            Assert.True(At("BuyExpansionScreenUI"));
            buy = Menu.Screen<BuyExpansionScreenUI>();
            Assert.True(Board.Tick(() => buy.buyButton.interactable, 10));
            // After login the label names the logged-in account.
            Assert.StartsWith("Buy for buyer", buy.buyButtonLabel.text);

            Menu.Click("BuyButton");
            Assert.True(Board.Tick(() => buy.buyButtonLabel.text == "Buy failed", 10));
            Assert.Equal("PaymentDeclined", buy.statusText.text);
            // A declined payment leaves the expansion unowned.
            Assert.False(Registration.Instance.IsPurchase(PackageNames.CrisisEvents));
            // one bought elsewhere is registered by its code
            Menu.Click("RestoreButton");
            Assert.True(At("OnlineExpansionCodeScreen"));
        }

        [Fact]
        public void RestoringPurchasesAsksToLogInFirstAndWithNothingOnRecordOwnsNothing() {
            Menu.Click("Store");
            Assert.True(At("StoreScreenUI"));
            Menu.Click("RestoreButton");
            var box = Menu.Screen<MsgBoxScript>();
            Assert.StartsWith("To restore purchases", box.label.text);
            // The message box is closed through the Online helper, not through Menu.
            Online.Click("Ok");
            Assert.Null(Menu.Screen<MsgBoxScript>());
            Menu.Click("BackButton");
            Assert.True(At("MainMenu"));

            LogIn("restorer");
            Menu.Click("Store");
            Assert.True(At("StoreScreenUI"));
            Menu.Click("RestoreButton");
            Assert.True(At("PerformNetworkScreen"));
            // The network screen returns to the main menu on its own; with nothing on record for
            // this account, nothing becomes owned.
            Assert.True(Menu.To("MainMenu"));
            Assert.False(OwnsAnything());
        }

        [Fact]
        public void TheAdLeadsToTheBuyScreenOfAPackageNotOwnedAndGoesWhenAllAreOwned() {
            Menu.Click("Store");
            Assert.True(At("StoreScreenUI"));
            var ad = Menu.Screen<AdScriptHandlerUI>();
            // The ad fades in to full opacity and first offers the full version, since nothing is
            // owned.
            Assert.True(Board.Tick(() => ad.adGroup.alpha == 1, 10));
            Assert.Equal("Full Version", ad.title.text);
            Menu.Click("Ad");
            Assert.True(At("BuyMainPackageScreen"));
            Online.Click("BackButton");
            Assert.True(At("StoreScreenUI"));
            ad = Menu.Screen<AdScriptHandlerUI>();

            // With the main package and Events owned, the ad must move to another package and must
            // never offer one that is already owned.
            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            Registration.Instance.SetPurchased(PackageNames.CrisisEvents, true);
            Assert.True(Board.Tick(() => ad.title.text != "Full Version", 30));
            var shown = ad.title.text;
            Assert.NotEqual("Events", shown);
            Menu.Click("Ad");
            Assert.True(At("BuyExpansionScreenUI"));
            // The ad's title is the package name, and the buy screen it leads to is titled "Buy "
            // followed by that name.
            Assert.Equal("Buy " + shown, Menu.Screen<BuyExpansionScreenUI>().title.text);
            Menu.Click("BackButton");
            Assert.True(At("StoreScreenUI"));
            ad = Menu.Screen<AdScriptHandlerUI>();
            foreach (PackageNames p in Enum.GetValues(typeof(PackageNames))) {
                Registration.Instance.SetPurchased(p, true);
            }
            // Once every package is owned the ad has nothing to offer and fades out to 0.
            Assert.True(Board.Tick(() => ad.adGroup.alpha == 0, 30));

            Menu.Click("BackButton");
            Assert.True(At("MainMenu"));
        }

        [Fact]
        public void TheStoresCreditsButtonOpensTheSteamPurchasesEachIsRefusedAndThePageComesBack() {
            Registration.Instance.SetPurchased(PackageNames.MainPackage, true);
            Menu.Click("Store");
            Assert.True(At("StoreScreenUI"));
            var store = Menu.Screen<StoreScreenUI>();
            Menu.Click("BuyCreditsButton");
            // Without a login the credits button only shows a login prompt.
            Assert.True(store.loginPrompt.activeSelf);
            Menu.Click("Close");
            Assert.False(store.loginPrompt.activeSelf);

            LogIn("steamer");
            Menu.Click("BuyCreditsButton");
            Assert.True(At("BuyCreditsScreen"));
            var page = Menu.Screen<qualenia.uxml.UxmlBrowser>();
            Transform item = null;
            // The page's content loads asynchronously. The item is assigned inside the tick
            // condition so it can be used once found.
            Assert.True(Board.Tick(() => (item = page.content.Find("page/Credits550")) != null, 10));
            var purchase = item.GetComponent<SteamIapButton>();
            // The purchase's start URL is built from the server's base URL and the item name.
            Assert.Equal(server.BaseUrl + "/Steam/InitTxn?item=Credits550", purchase.InitTxnUrl);

            // the purchase blocks the screen until the player has read the answer
            Menu.Click("Credits550");
            Assert.True(Board.Tick(() => purchase.OkButton.gameObject.activeSelf, 20));
            // The server's refusal is shown as its HTTP status text.
            Assert.Equal("400 Bad Request", purchase.SteamMessage.text);
            Assert.True(Menu.Screen<EventSystem>().enabled);
            // The event system stays enabled so the OK button can be pressed, while the blocker
            // covers everything else.
            Assert.True(purchase.UiBlocker.activeSelf);

            Menu.Click("OkButton");
            Assert.False(purchase.UiBlocker.activeSelf);
            // A destroyed Unity object compares equal to null, so this waits until the old button
            // is gone and the page has loaded a new Credits550 item.
            Assert.True(Board.Tick(() => purchase == null && page.content.Find("page/Credits550") != null, 10));
        }
    }
}
