using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Unity IAP wrapper for the gold shop and the no-ads purchase. The store answers through one
/// listener, so only one purchase callback waits at a time; a new Buy replaces it.
/// </summary>
public static class InAppShop
{
    private static IStoreController _controller;
    private static IExtensionProvider _extensions;
    private static Action _onInit;
    private static Action<string, bool> _onBuy;

    public static bool IsInitialized()
    {
        return _controller != null && _extensions != null;
    }

    /// <summary>
    /// Registers the allowed products with the store; onDone runs when the store answers, also
    /// when it fails, so the shop opens without prices.
    /// </summary>
    public static void InitShop(InAppProduct[] items, Action onDone)
    {
        _onInit = onDone;
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var item in items)
        {
            if (item.Allowed)
            {
                builder.AddProduct(item.Code, item.ProdType);
            }
        }

        UnityPurchasing.Initialize(new StoreListener(), builder);
    }

    /// <summary>
    /// Null before the store is initialised or for an unknown id.
    /// </summary>
    public static ProductMetadata GetProductInfo(string storeId)
    {
        if (!IsInitialized())
        {
            return null;
        }

        var product = _controller.products.WithID(storeId);
        return product != null ? product.metadata : null;
    }

    /// <summary>
    /// True when the product is already bought (the store holds a receipt for it).
    /// </summary>
    public static bool CheckAvailability(string storeId)
    {
        if (!IsInitialized())
        {
            return false;
        }

        var product = _controller.products.WithID(storeId);
        return product != null && product.hasReceipt;
    }

    /// <summary>
    /// cb gets the store id and whether it was paid.
    /// </summary>
    public static void Buy(string storeId, Action<string, bool> cb)
    {
        Product product = IsInitialized() ? _controller.products.WithID(storeId) : null;
        if (product == null)
        {
            Debug.Log("InAppShop: can't buy " + storeId);
            cb(storeId, false);
            return;
        }

        _onBuy = cb;
        _controller.InitiatePurchase(product);
    }

    /// <summary>
    /// Restored products come back through ProcessPurchase.
    /// </summary>
    public static void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("InAppShop: not initialized");
            return;
        }

        _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            Debug.Log("RestorePurchases: " + result);
        });
    }

    private static void OnBuy(string storeId, bool paid)
    {
        var cb = _onBuy;
        _onBuy = null;
        if (cb != null)
        {
            cb(storeId, paid);
        }
    }

    private static void OnInit()
    {
        var cb = _onInit;
        _onInit = null;
        if (cb != null)
        {
            cb();
        }
    }

    private class StoreListener : IStoreListener
    {
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("InAppShop initialized");
            _controller = controller;
            _extensions = extensions;
            OnInit();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("InAppShop init failed: " + error);
            OnInit();
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("InAppShop purchase: " + e.purchasedProduct.definition.id);
            OnBuy(e.purchasedProduct.definition.id, true);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("InAppShop purchase failed: " + product.definition.id + " " + failureReason);
            OnBuy(product.definition.id, false);
        }
    }
}
