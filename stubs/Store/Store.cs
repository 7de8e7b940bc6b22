// Stand-in for the app store SDK behind PurchaseBridge: prices from a small catalogue; purchases answer unpaid unless a test pays the next one. Callbacks come at once, inside the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AppStore
{
    public class StoreProduct
    {
        public string productId;
        public decimal price;
        public string currencyCode;
    }

    public static class Store
    {
        static readonly Dictionary<string, decimal> catalogue = new Dictionary<string, decimal>
        {
            { "gold", 6 }, { "gold2", 30 }, { "gold3", 98 }, { "gold4", 198 }, { "gold5", 328 }, { "gold6", 648 }, { "ship1", 25 }
        };
        static string nextReceipt;

        static bool Price(string productId, out decimal price)
        {
            return catalogue.TryGetValue(productId.Substring(productId.LastIndexOf('.') + 1), out price);
        }

        public static void RequestProducts(string[] productIds, Action<List<StoreProduct>> onLoaded)
        {
            List<StoreProduct> list = new List<StoreProduct>();
            decimal price;
            foreach (string id in productIds)
                if (Price(id, out price)) list.Add(new StoreProduct { productId = id, price = price, currencyCode = "CNY" });
            Debug.Log("Store: " + list.Count + " of " + productIds.Length + " products found");
            onLoaded(list);
        }

        public static void Purchase(string productId, Action<bool, string> onDone)
        {
            decimal price;
            string receipt = nextReceipt;
            nextReceipt = null;
            if (!Price(productId, out price)) { Debug.Log("Store: unknown product " + productId); onDone(false, "unknown product"); }
            else if (receipt == null) { Debug.Log("Store: buy " + productId + " " + price + " CNY: payment not set up"); onDone(false, "payment not set up"); }
            else { Debug.Log("Store: buy " + productId + " " + price + " CNY: paid"); onDone(true, receipt); }
        }

        public static void PayNextPurchaseForTest(string receipt)
        {
            nextReceipt = receipt;
        }
    }
}
