// Stand-in for Unity IAP (UnityEngine.Purchasing): products, their definitions and metadata, and
// what a purchase reports.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public sealed class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }

        public string storeSpecificId { get; }

        public ProductType type { get; }
    }

    /// <summary>What the store says of a product; the stand-in store has no price list, so the price is 0.</summary>
    public sealed class ProductMetadata
    {
        internal ProductMetadata(string localizedTitle)
        {
            this.localizedTitle = localizedTitle;
        }

        public decimal localizedPrice { get; } = 0m;

        public string localizedTitle { get; }

        public string isoCurrencyCode { get; } = string.Empty;
    }

    public sealed class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id);
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }

        public bool availableToPurchase => true;

        /// <summary>The receipt of the last paid purchase, or null.</summary>
        public string receipt { get; internal set; }

        public bool hasReceipt => !string.IsNullOrEmpty(receipt);

        public string transactionID { get; internal set; }
    }

    /// <summary>The products the store knows.</summary>
    public sealed class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            _products = products.ToList();
        }

        /// <summary>The product with this id or store-specific id, or null.</summary>
        public Product WithID(string id)
        {
            return _products.FirstOrDefault(p => p.definition.id == id)
                ?? _products.FirstOrDefault(p => p.definition.storeSpecificId == id);
        }

        internal bool Contains(Product product) => _products.Contains(product);
    }

    public sealed class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }
}

namespace UnityEngine.Purchasing.Security
{
    /// <summary>A receipt that could not be read.</summary>
    public class InvalidReceiptDataException : Exception
    {
    }
}
