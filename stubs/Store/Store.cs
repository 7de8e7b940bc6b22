// Stand-in for the app store SDK behind PurchaseBridge: prices from a small catalogue; purchases answer unpaid unless a test pays the next one. Answers come a moment later, as a real store's do.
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

    class Answer : MonoBehaviour
    {
        public Action call;

        System.Collections.IEnumerator Start()
        {
            yield return new WaitForSeconds(0.5f);
            call();
            Destroy(gameObject);
        }
    }

    public static class Store
    {
        static readonly Dictionary<string, decimal> catalogue = new Dictionary<string, decimal>
        {
            { "gold", 6.00m }, { "gold2", 30.00m }, { "gold3", 98.00m }, { "gold4", 198.00m }, { "gold5", 328.00m }, { "gold6", 648.00m }, { "ship1", 25.00m }
        };
        static string nextReceipt;

        static void Later(Action call)
        {
            new GameObject("StoreAnswer").AddComponent<Answer>().call = call;
        }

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
            Later(() => onLoaded(list));
        }

        public static void Purchase(string productId, Action<bool, string> onDone)
        {
            decimal price;
            string receipt = nextReceipt;
            nextReceipt = null;
            string answer = !Price(productId, out price) ? "unknown product" : receipt == null ? "payment not set up" : null;
            Debug.Log("Store: buy " + productId + " " + price + " CNY: " + (answer ?? "paid"));
            Later(() => onDone(answer == null, answer ?? receipt));
        }

        public static void PayNextPurchaseForTest(string receipt)
        {
            nextReceipt = receipt;
        }
    }
}
