// Stand-in for Unity IAP's store (UnityEngine.Purchasing): it knows the products asked for but no price, every purchase fails unpaid, a restore restores nothing; it answers a frame later.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public static class UnityPurchasing {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            var products = new List<Product>();
            foreach (var definition in builder.products) {
                products.Add(new Product(definition, new ProductMetadata(string.Empty)));
            }
            if (products.Count == 0) {
                FrameAfter.Post(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
                return;
            }
            var controller = new StoreController(listener, new ProductCollection(products));
            FrameAfter.Post(() => listener.OnInitialized(controller, new ExtensionProvider()));
        }
    }

    class StoreController : IStoreController {
        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal StoreController(IStoreListener listener, ProductCollection products) {
            this.listener = listener;
            this.products = products;
        }

        // Nothing is paid: the listener hears that the payment was declined.
        public void InitiatePurchase(string productId, string payload) {
            var product = products.WithID(productId);
            if (product == null) {
                Debug.LogWarning("Unable to purchase unknown product with id: " + productId);
                return;
            }
            FrameAfter.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        // No purchase is ever pending, so there is nothing to confirm.
        public void ConfirmPendingPurchase(Product product) {
        }
    }

    class ExtensionProvider : IExtensionProvider {
        public T GetExtension<T>() where T : IStoreExtension {
            object extension = null;
            if (typeof(T) == typeof(IAppleExtensions)) {
                extension = new AppleExtensions();
            }
            return (T)extension;
        }
    }

    // Nothing was bought, so a restore completes with nothing restored.
    class AppleExtensions : IAppleExtensions {
        public void RestoreTransactions(Action<bool> callback) {
            FrameAfter.Post(() => callback(true));
        }
    }
}
