// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists products with prices and answers every purchase unpaid; its purchase screen pauses the app.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules passed in are ignored, whereas Unity IAP sets up its stores from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static bool payNextPurchase;

        /// <summary>
        /// For tests only (the host never calls it): the next InitiatePurchase succeeds and reaches
        /// the listener's ProcessPurchase with a receipt. Every other purchase is declined.
        /// </summary>
        public static void PayNextPurchaseForTest()
        {
            payNextPurchase = true;
        }

        /// <summary>Products get prices 0.99, 1.99 ... 4.99 USD by the order they were added.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Unlike Unity IAP, which initializes asynchronously with the store's prices, this
            // calls OnInitialized before returning and sets the price to 0.99 + i % 5. The fourth
            // product costs 3.99 USD and the sixth wraps back to 0.99.
            Product[] products = new Product[builder.definitions.Count];
            for (int i = 0; i < products.Length; i++)
            {
                products[i] = new Product(builder.definitions[i], new ProductMetadata(0.99m + i % 5, "USD"));
            }
            Store store = new Store(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                // Unlike a real store, a purchase is paid only after PayNextPurchaseForTest and
                // only for a known id. The flag clears either way, so each call to it pays for
                // just one purchase.
                bool paid = payNextPurchase && product != null;
                payNextPurchase = false;
                Debug.Log("Store purchase " + productId + (paid ? " paid" : " declined"));
                if (paid)
                {
                    product.receipt = Receipt(product);
                }
                // The purchase screen covers the app until the store answers.
                Engine.Send("OnApplicationPause", true);
                Later(() =>
                {
                    Engine.Send("OnApplicationPause", false);
                    if (paid)
                    {
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    else
                    {
                        listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Store restore transactions: nothing to restore");
                // Always reports failure with nothing restored, whereas Unity IAP asks the store
                // for the user's earlier purchases.
                callback(false);
            }

            // The store answers on the next frame, as a real store answers after its dialog, so the
            // caller of InitiatePurchase finishes first.
            private void Later(Action action)
            {
                MonoBehaviour behaviour = listener as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.StartCoroutine(NextFrame(action));
                }
                else
                {
                    action();
                }
            }

            private static IEnumerator NextFrame(Action action)
            {
                yield return null;
                action();
            }

            // Unity's unified receipt around a Google Play purchase, as GooglePurchaseData reads it.
            private static string Receipt(Product product)
            {
                string transactionId = "GPA.test-" + Guid.NewGuid().ToString("N").Substring(0, 16);
                string purchaseJson = JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "orderId", transactionId },
                    { "packageName", "test.package" },
                    { "productId", product.definition.id },
                    { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                    { "purchaseState", 0 },
                    { "purchaseToken", "test-token-" + transactionId }
                });
                string payload = JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "json", purchaseJson },
                    { "signature", "test-signature" }
                });
                return JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "Store", "GooglePlay" },
                    { "TransactionID", transactionId },
                    { "Payload", payload }
                });
            }
        }
    }
}
