// Stand-in for Unity IAP's UnityEngine.Purchasing.UnityPurchasing: a store that initialises at once with the products it is
// given (each priced 0.99 USD) and answers every purchase and restore as not paid. Only a test's own call to SetPaidForTests
// makes a product paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static readonly HashSet<string> _paid = new HashSet<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.Products.Select(d => new Product(d, new ProductMetadata("USD", 0.99m))
            {
                hasReceipt = _paid.Contains(d.id)
            }).ToArray();
            Debug.Log("[Store] initialised with " + products.Length + " products");
            var store = new Store(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// FOR TESTS ONLY: marks the product as paid (or not), so that its purchase and restore succeed. Nothing in the game
        /// or the Host calls it.
        /// </summary>
        public static void SetPaidForTests(string productId, bool paid)
        {
            if (paid) _paid.Add(productId);
            else _paid.Remove(productId);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (!_paid.Contains(product.definition.id))
                {
                    Debug.Log("[Store] purchase of " + product.definition.id + " not paid");
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                Debug.Log("[Store] purchase of " + product.definition.id + " paid");
                product.hasReceipt = true;
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            /// <summary>
            /// Reports each paid product again through ProcessPurchase; none unless a test set one paid.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (var product in products.all.Where(p => _paid.Contains(p.definition.id)))
                {
                    product.hasReceipt = true;
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                callback(true);
            }
        }
    }
}
