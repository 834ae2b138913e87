// Stand-in for Unity IAP (UnityEngine.Purchasing, legacy API): the enums, interfaces and product classes IAPManager uses.
using System;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        /// <summary>
        /// This stub has no Subscription type, unlike Unity IAP.
        /// </summary>
        NonConsumable
    }

    public enum InitializationFailureReason
    {
        /// <summary>
        /// Unity IAP also reports NoProductsAvailable and AppNotKnown; this stub has only this
        /// reason.
        /// </summary>
        PurchasingUnavailable
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ProductUnavailable,
        PaymentDeclined,
        /// <summary>
        /// Unity IAP has further reasons, such as UserCancelled and ExistingPurchasePending.
        /// </summary>
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        /// <summary>
        /// Only Complete exists here; Unity IAP also has Pending, which leaves a purchase
        /// unfinished until it is confirmed.
        /// </summary>
        Complete
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }

        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>Null until the product is bought; then Unity's receipt JSON.</summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
