using System;
using System.Collections.Generic;
using AppStore;

/// <summary>
/// In-app purchases through the app store; products stays empty until the store answers Init.
/// </summary>
public static class PurchaseBridge
{
    public static List<PurchaseProduct> products = new List<PurchaseProduct>();

    public static void Init(string[] productIds)
    {
        Store.RequestProducts(productIds, list => {
            products.Clear();
            foreach (StoreProduct p in list)
                products.Add(new PurchaseProduct { productId = p.productId, price = p.price.ToString(), currencyCode = p.currencyCode });
        });
    }

    /// <summary>
    /// callback(success, receipt) when paid, callback(false, error) otherwise.
    /// </summary>
    public static void PurchaseConsumableProduct(string productId, Action<bool, string> callback)
    {
        Store.Purchase(productId, callback);
    }
}
