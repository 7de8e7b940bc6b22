/*
 * Shop popup that builds one pooled row per product with built-in fallback prices. Once
 * PurchaseBridge reports products, it overwrites each matching row's price with the store's.
 * isInit records whether that pass has run; Show clears it, and the grid stays dimmed and loading
 * stays visible until it runs. A row click starts a store purchase, then CloudNet verifies the
 * receipt. Only a verified purchase updates the user record.
 */
using UnityEngine;
using System;

public class Shop : MonoBehaviour {
    public const int PRICE_REMOVE_AD = 600;
    public const int PRICE_RENAME = 50;

    public static Shop instance;
    public ShopItem item;
    public Transform grid;
    public GameObject btn_close;
    public UILabel crystal_txt;
    public GameObject loading;

    bool isInit;

    void Start() {
        instance = this;
        UIEventListener.Get(btn_close).onClick += OnClose;
    }

    void OnClose(GameObject go) {
        MyPage.RootPopDown();
    }

    void OnEnable() {
        Show();
        // Show has just reset isInit, so the grid always dims to 0.2 here until Update's price
        // pass restores full alpha.
        if (!isInit) grid.GetComponent<UIPanel>().alpha = 0.2f;
    }

	void Update () {
        crystal_txt.text = "(c) " + GameData.user.crystal;
        // The pass runs once per Show, on the first frame the product list is non-empty; products
        // with no matching row are skipped. CNY prices get a suffix character while others are
        // prefixed with the currency code, so 6.99 in USD shows as USD6.99.
        if(!isInit && PurchaseBridge.products.Count > 0) {
            foreach(PurchaseProduct p in PurchaseBridge.products) {
                for (int i = 0; i < grid.childCount; i++) {
                    ShopItem item = grid.GetChild(i).GetComponent<ShopItem>();
                    if(item.productId == p.productId) {
                        string price = p.currencyCode == "CNY" ? p.price + "元" : p.currencyCode + p.price;
                        item.price_txt.text = price;
                        break;
                    }
                }
            }
            isInit = true;
            loading.SetActive(false);
            grid.GetComponent<UIPanel>().alpha = 1;
        }
    }

    public void Show() {
        // The template row is moved out of the grid and hidden before DestroyChildren, so clearing
        // the grid keeps it for ShowItem to copy.
        item.transform.parent = transform;
        item.gameObject.SetActive(false);
        grid.gameObject.DestroyChildren();
        // Product ids are the lowercased bundle id plus a suffix and must match the store's ids.
        // The rows built here replace those filled by an earlier price pass, so prices are filled
        // again.
        ShowItem(BuildSettings.instance.BundleIdentifier.ToLower() + ".ship1", "关闭广告", Localization.Get("shop-membership1"), "25元", Localization.Format("shop-memberdes", 25));
        ShowItem(BuildSettings.instance.BundleIdentifier.ToLower() + ".gold6", "task_rmb_icon", Localization.Format("shop-gold", 6480), "648元", Localization.Format("shop-free-gold", 6480));
        ShowItem(BuildSettings.instance.BundleIdentifier.ToLower() + ".gold5", "task_rmb_icon", Localization.Format("shop-gold", 3280), "328元", Localization.Format("shop-free-gold", 3280));
        ShowItem(BuildSettings.instance.BundleIdentifier.ToLower() + ".gold4", "task_rmb_icon", Localization.Format("shop-gold", 1980), "198元", Localization.Format("shop-free-gold", 1980));
        ShowItem(BuildSettings.instance.BundleIdentifier.ToLower() + ".gold3", "task_rmb_icon", Localization.Format("shop-gold", 980), "98元", Localization.Format("shop-free-gold", 980));
        ShowItem(BuildSettings.instance.BundleIdentifier.ToLower() + ".gold2", "task_rmb_icon", Localization.Format("shop-gold", 300), "30元", Localization.Format("shop-free-gold", 300));
        ShowItem(BuildSettings.instance.BundleIdentifier.ToLower() + ".gold", "task_rmb_icon", Localization.Format("shop-gold", 60), "6元", Localization.Format("shop-free-gold", 60));
        grid.GetComponent<UIGrid>().Reposition();
        grid.GetComponent<UIScrollView>().ResetPosition();
        isInit = false;
    }

    void ShowItem(string id, string iconname, string itemname, string price, string description = "") {
        var shopItem = GameObjectPool.Instantiate<ShopItem>(item.gameObject, grid.transform, Vector3.zero);
        shopItem.Init(id, iconname, itemname, price, description);
        // Each row calls Purchase with its own product id.
        shopItem.onClick = Purchase;
    }

    void Purchase(string productId) {
        Loading.Show(Localization.Get("purchasing"));
        // A failed store purchase shows an error alert. A successful one is verified with CloudNet
        // using the store's info. Every outcome hides the loading overlay before its alert.
        PurchaseBridge.PurchaseConsumableProduct(productId, (success, info) => {
            print(productId + " success: " + success + " info: " + info);
            if (success) {
                Loading.Show(Localization.Get("verifying"));
                CloudNet.VerifyIAP(productId, info,
                    s => {
                        // The server's reply replaces the local user record before success is
                        // shown.
                        GameData.UpdateUser(s);
                        Loading.Hide();
                        Alert.Init(Localization.Get("purchase-success"));
                    },
                    e => {
                        Loading.Hide();
                        Alert.Init(Localization.Get("purchase-failed"));
                    });
            } else {
                Loading.Hide();
                Alert.Init(Localization.Get("purchase-error"));
            }
        });
    }
}
