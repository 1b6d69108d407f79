// Stand-in for Unity IAP (UnityEngine.Purchasing): the listener, the module, the product
// configuration and the start of the store.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>What the store tells the game.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>Why the store could not start; the stand-in's store always starts.</summary>
    public enum InitializationFailureReason
    {
    }

    /// <summary>The stores a product id may be given for.</summary>
    public enum AppStore
    {
        fake,
        AppleAppStore,
        GooglePlay
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    /// <summary>The purchasing module; here it always brings the stand-in store (<see cref="FakeStore"/>).</summary>
    public sealed class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance() => _instance;

        /// <summary>The store whose ids the products take.</summary>
        internal string StoreName => AppStore.fake.ToString("G");
    }

    /// <summary>A product's id on each store, by store name.</summary>
    public sealed class IDs
    {
        private readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores) _byStore[store] = id;
        }

        internal string For(string store, string fallback)
        {
            string id;
            return _byStore.TryGetValue(store, out id) ? id : fallback;
        }
    }

    /// <summary>The products the game sells, gathered before the store starts.</summary>
    public sealed class ConfigurationBuilder
    {
        internal readonly StandardPurchasingModule Module;
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            Module = module;
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder(module);

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            var storeSpecificId = storeIDs == null ? id : storeIDs.For(Module.StoreName, id);
            Products.RemoveAll(p => p.id == id);
            Products.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Starts the store with the configured products; the listener hears of it on the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new FakeStore(listener, builder.Products);
            StorePlayback.Next(() => listener.OnInitialized(store, store));
        }
    }
}
