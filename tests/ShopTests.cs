/*
 * Tests the in-game shop through a scripted Play session. Each Fact passes a static scenario's
 * name to Isolated.Run. The scenarios drive the screen with text commands, fill the store's
 * product list or queue a paid receipt through test hooks, and then check the screen text and
 * GameData.user. Open is the shared entry point. It sets the platform to iPhone before
 * FriendTests.Online builds the session and then opens the shop. Receipt builds the JSON body that
 * a purchase's verification receives.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The shop, its store prices and purchases.
public class ShopTests
{
    [Fact]
    public void ShopShowsStorePricesAndAnUnpaidPurchaseFails() => Isolated.Run(typeof(ShopTests), nameof(ShopUnpaid));

    [Fact]
    public void OnlyAPaidPurchaseTheServerVerifiesGrantsIt() => Isolated.Run(typeof(ShopTests), nameof(PaidPurchases));

    [Fact]
    public void ShopWaitsForStorePricesAndTakesClicksOnlyOnIPhone() => Isolated.Run(typeof(ShopTests), nameof(PricesAndPlatform));

    [Fact]
    public void NoTypedCommandReachesThePurchaseCheck() => Isolated.Run(typeof(ShopTests), nameof(TypedPurchase));

    static Play Open()
    {
        // Must come before Online and the shop click. PricesAndPlatform opens the shop without
        // this line and finds its items disabled.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Play p = FriendTests.Online();
        p.Do("click shop_btn", "wait 1");
        return p;
    }

    /// <summary>
    /// Product and transaction are joined in unescaped, so a value containing a quote would break
    /// the JSON. The tests only pass a product suffix and a fresh Guid.
    /// </summary>
    static string Receipt(string product, string transaction) =>
        "{\"productId\":\"com.example.battle." + product + "\",\"transactionId\":\"" + transaction + "\"}";

    static void ShopUnpaid()
    {
        Play p = Open();
        string s = p.Screen();
        Assert.Contains("item: Membership | 25.00元", s);
        Assert.Contains("item: 60 Crystals | 6.00元", s);
        Assert.Equal(7, Regex.Matches(s, "item: ").Count);
        Assert.Equal(1f, Shop.instance.grid.GetComponent<UIPanel>().alpha);

        // No paid receipt was queued, so the purchase is unpaid. The loading panel shows first,
        // the failure message follows after a wait, and the crystals stay at their starting 20.
        p.Do("click item#2");
        Assert.Contains("== Loading\n  Loading: Purchasing...", p.Screen());
        p.Do("wait 1");
        Assert.Contains("info_txt: The purchase did not go through.", p.Screen());
        Assert.Equal(20, GameData.user.crystal);
    }

    static void PaidPurchases()
    {
        Play p = Open();
        Assert.False(GameData.user.isMember);
        // Queues one paid receipt for the next purchase only. The membership flag is set once the
        // server has checked it.
        AppStore.Store.PayNextPurchaseForTest(Receipt("ship1", Guid.NewGuid().ToString()));
        p.Do("click item#1", "wait 2");
        Assert.Contains("info_txt: Purchase complete!", p.Screen());
        Assert.True(GameData.user.isMember);

        string gold2 = Receipt("gold2", Guid.NewGuid().ToString());
        AppStore.Store.PayNextPurchaseForTest(gold2);
        // The Alert dismissed first is the previous purchase's result. 320 is a rise of 300 over
        // the starting 20.
        p.Do("click Alert/btn_ok", "click item#6", "wait 2");
        Assert.Equal(320, GameData.user.crystal);

        // The same receipt, with the same transaction id, is sent again. The check refuses it, and
        // the balance stays 320 both locally and in the account the server returns.
        AppStore.Store.PayNextPurchaseForTest(gold2);
        p.Do("click Alert/btn_ok", "click item#6", "wait 2");
        Assert.Contains("info_txt: The purchase could not be verified.", p.Screen());
        Assert.Equal(320, GameData.user.crystal);
        Assert.Contains("\"crystal\":320", p.Do("remote api update_country id=" + GameData.user.id));
    }

    static void PricesAndPlatform()
    {
        Play p = FriendTests.Online();
        // With the store's product list emptied before opening, the grid is dimmed to 0.2 alpha,
        // the items show their default prices and clicks are refused.
        PurchaseBridge.products.Clear();
        p.Do("click shop_btn", "wait 1");
        UIPanel grid = Shop.instance.grid.GetComponent<UIPanel>();
        Assert.Equal(0.2f, grid.alpha);
        Assert.Contains("item(off): Membership | 25元", p.Screen());
        Assert.Contains("item#1 is disabled", p.Do("click item#1"));

        PurchaseBridge.products.Add(new PurchaseProduct { productId = "com.example.battle.ship1", price = "3.99", currencyCode = "USD" });
        PurchaseBridge.products.Add(new PurchaseProduct { productId = "com.example.battle.gold", price = "6.00", currencyCode = "CNY" });
        // Products added after the shop opened are picked up within one frame. The grid returns to
        // full alpha and the row shows the store's currency code and price.
        p.Do("frames 1");
        Assert.Equal(1f, grid.alpha);
        Assert.Contains("Membership | USD3.99", p.Screen());
        p.Do("click Shop/btn_close", "wait 1", "click shop_btn", "frames 1");
        // A store price in CNY is written with the 元 sign. A row with no store product keeps its
        // default "30元".
        Assert.Contains("60 Crystals | 6.00元", p.Screen());
        Assert.Contains("300 Crystals | 30元", p.Screen());
    }

    static void TypedPurchase()
    {
        // A fresh session with only an account and no shop. verify_iap is refused whether sent
        // directly or through login's cmd, and the account shows no crystals or charge added.
        Play p = new Play();
        string id = p.Account(), iap = " id=" + id + " product=com.example.battle.gold6 data=" + Receipt("gold6", Guid.NewGuid().ToString());
        Assert.Contains("refused", p.Do("remote api verify_iap" + iap));
        Assert.Contains("refused", p.Do("remote api login cmd=verify_iap" + iap));
        Assert.Contains("\"crystal\":20,\"charge\":0", p.Do("remote api update_country id=" + id));
    }
}
