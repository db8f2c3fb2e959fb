// Stand-in for Unity IAP's products, configuration and listener (UnityEngine.Purchasing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public enum ProductType {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum FakeStoreUIMode {
        Default,
        StandardUser,
        DeveloperUser
    }

    public static class AppleAppStore {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay {
        public const string Name = "GooglePlay";
    }

    public interface IStoreListener {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController {
        ProductCollection products { get; }
        void InitiatePurchase(string productId, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension {
    }

    public interface IExtensionProvider {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule {
    }

    public class StandardPurchasingModule : IPurchasingModule {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public static StandardPurchasingModule Instance() {
            return instance;
        }
    }

    // The product ids each store knows a product by.
    public class IDs : IEnumerable<KeyValuePair<string, string>> {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores) {
            foreach (var store in stores) {
                byStore[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
            return byStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder() {
        }

        /// <summary>
        /// The modules are ignored here, where Unity uses them to supply the stores.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Only the id is kept; the type and store ids are dropped, unlike Unity, whose product
        /// definition holds both.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition {
        public string id { get; private set; }

        public ProductDefinition(string id) {
            this.id = id;
        }
    }

    public class ProductMetadata {
        public string localizedPriceString { get; private set; }

        public ProductMetadata(string priceString) {
            localizedPriceString = priceString;
        }
    }

    public class Product {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }

        // Nothing has been bought, so there is no receipt.
        public string receipt {
            get { return null; }
        }

        internal Product(ProductDefinition definition, ProductMetadata metadata) {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection {
        readonly List<Product> products;

        internal ProductCollection(List<Product> products) {
            this.products = products;
        }

        public Product WithID(string id) {
            return products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs {
        /// <summary>
        /// Nothing sets the product here, so it always reads as null, unlike Unity, where the store
        /// fills it with the bought product.
        /// </summary>
        public Product purchasedProduct { get; }
    }
}
