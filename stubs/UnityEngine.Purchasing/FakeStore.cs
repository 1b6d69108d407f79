// Stand-in for Unity IAP (UnityEngine.Purchasing): the store controller. Every purchase answers
// unpaid (OnPurchaseFailed with PaymentDeclined) unless a test has set FakeStore.Pays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>Buys the products and confirms what the game has taken.</summary>
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(Product product, string payload);

        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>The store's extensions; the game asks for none.</summary>
    public interface IExtensionProvider
    {
    }

    /// <summary>The stand-in store: it knows the configured products and takes no money.</summary>
    public sealed class FakeStore : IStoreController, IExtensionProvider
    {
        /// <summary>
        /// When true, purchases are paid and go to ProcessPurchase with a receipt. Only a test sets
        /// it; no game code, start-up or setting does.
        /// </summary>
        public static bool Pays;

        private readonly IStoreListener _listener;
        private readonly HashSet<Product> _pending = new HashSet<Product>();

        internal FakeStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d)));
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            InitiatePurchase(product, null);
        }

        /// <summary>The answer comes on the next frame, as from a store's own purchase screen.</summary>
        public void InitiatePurchase(Product product, string payload)
        {
            StorePlayback.Next(() => Purchase(product));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            _pending.Remove(product);
        }

        private void Purchase(Product product)
        {
            if (product == null || !products.Contains(product))
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (_pending.Contains(product))
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            if (!Pays)
            {
                Debug.Log("[UnityPurchasing] purchase not paid: " + product.definition.id);
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = Receipt(product);
            _pending.Add(product);
            if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
            {
                _pending.Remove(product);
            }
        }

        /// <summary>
        /// The unified receipt: Store, TransactionID and a Payload holding the purchase as JSON
        /// ("json") and its signature (empty: the stand-in store signs nothing).
        /// </summary>
        private static string Receipt(Product product)
        {
            var purchase = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", product.transactionID },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }
            });
            var payload = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "json", purchase },
                { "signature", string.Empty }
            });
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", AppStore.fake.ToString("G") },
                { "TransactionID", product.transactionID },
                { "Payload", payload }
            });
        }
    }

    /// <summary>Runs the store's answers on the next frame, on the main thread.</summary>
    internal sealed class StorePlayback : MonoBehaviour
    {
        private static StorePlayback _instance;

        internal static void Next(Action answer)
        {
            if (_instance == null)
            {
                var go = new GameObject("UnityPurchasing");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<StorePlayback>();
            }
            _instance.StartCoroutine(Run(answer));
        }

        private static IEnumerator Run(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
