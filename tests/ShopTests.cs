/*
 * Tests the weapons shop and the golden shop: buying with coins, videos and real money, equipping,
 * sale prices, paging the list, the reward-video quota and timing, and how saved shop lists
 * survive a relaunch. The helpers read ShopManager's private shopData and its button transforms
 * through TestGame.Field, so the checks see the same ShopItem objects that the GUI changes. Most
 * tests begin with StartPastTutorials, which clears the first-run tutorial flags before any GUI
 * command runs. Real-money buys go through only after UnityPurchasing.PayNextPurchaseForTest; in
 * these tests a buy without it changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 7 and 8: the weapons shop and the golden shop, and the rules they rest on.</summary>
public class ShopTests
{
    /// <summary>
    /// Casts ShopManager's private shopData field to ShopItems; TestGame.Field throws
    /// MissingMemberException if no field or property has that name.
    /// </summary>
    static ShopItems Data() { return (ShopItems)TestGame.Field<object>(TestGame.Find<ShopManager>(), "shopData"); }

    /// <summary>
    /// Linear search by item name; returns null when nothing matches, so a misspelt name fails
    /// later at the first member access rather than here.
    /// </summary>
    static ShopItem Item(string name)
    {
        ShopItems data = Data();
        for (int i = 0; i < data.Length; i++)
            if (data[i].name == name) return data[i];
        return null;
    }

    /// <summary>
    /// field names a Transform on ShopManager; returns its GameObject's own active flag, whatever
    /// its parents' state.
    /// </summary>
    static bool Shown(string field) { return ((Transform)TestGame.Field<object>(TestGame.Find<ShopManager>(), field)).gameObject.activeSelf; }

    /// <summary>The first launch's tutorials are done, as after the first rounds.</summary>
    static string StartPastTutorials()
    {
        string dir = TestGame.Start();
        PlayerData pd = TestGame.Find<GameManager>().playerData;
        // The flags are cleared in memory after Start, so they take effect in this run only; the
        // disclaimer is dismissed afterwards.
        pd.swipeTutor = pd.buyNewKnifeTutor = pd.shopFirstTutor = pd.shopSecondTutor = pd.shopThirdTutor = false;
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false");
        return dir;
    }

    [Fact]
    public void WeaponsShopBuysEquipsAndKeepsItsState()
    {
        string dir = StartPastTutorials();
        TestGame.Run("call GuiManager.ButtonWeapons", "wait 0.1");
        GameManager gm = TestGame.Find<GameManager>();
        ShopItems data = Data();
        // The list has 102 items and each numberText shows the index plus one, so data[101] reads
        // "102".
        Assert.Equal(102, data.Length);
        Assert.Equal("102", data[101].numberText.text);
        ShopItem sale = data.GetNowSale();
        Assert.True(sale.saleImage.enabled);
        // The sale price is price * 0.7 cast to int, which cuts off the fraction: a price of 255
        // gives 178.5, shown as "178".
        Assert.Equal(((int)(sale.price * 0.7f)).ToString(), sale.priceText.text);

        TestGame.Run("toggle PocketKnife");
        Assert.True(Shown("buyButton"));
        Assert.Equal(1, (int)TestGame.Field<object>(WeaponPreview3D.Instance, "curIndex"));
        // PocketKnife costs 100, or 70 on sale. Taking the opening balance as 100, the coins left
        // are 0 or 30.
        int price = Item("PocketKnife").isNowSale ? 70 : 100;
        TestGame.Run("call ShopManager.BuyButton");
        Assert.Equal(100 - price, gm.Coins);
        Assert.Equal(ItemState.Selected, Item("PocketKnife").state);
        Assert.Equal(2, (int)TestGame.Field<object>(gm, "curWeaponIndex"));

        // Choosing an owned weapon selects it and moves the previous choice back to Open, so only
        // one item is Selected.
        TestGame.Run("toggle KitchenKnife");
        Assert.Equal(ItemState.Selected, Item("KitchenKnife").state);
        Assert.Equal(ItemState.Open, Item("PocketKnife").state);
        TestGame.Run("call GuiManager.ButtonPlay", "wait 0.5");
        Assert.Equal("KitchenKnife", ((Transform)TestGame.Field<object>(gm, "curWeapon")).name);
        Assert.True(((Transform)TestGame.Field<object>(gm, "curWeapon")).gameObject.activeSelf);

        // Losing focus, not quitting, must be enough to save: after the relaunch the selection,
        // the open knife and the balance are kept, and Bowie is still Closed.
        TestGame.Run("focus off");
        TestGame.Relaunch(dir);
        Assert.Equal(ItemState.Selected, Item("KitchenKnife").state);
        Assert.Equal(ItemState.Open, Item("PocketKnife").state);
        Assert.Equal(ItemState.Closed, Item("Bowie").state);
        Assert.Equal(100 - price, TestGame.Find<GameManager>().Coins);
    }

    [Fact]
    public void WeaponsShopButtonsVideosStoreSiteAndPaging()
    {
        StartPastTutorials();
        TestGame.Run("call GuiManager.ButtonWeapons", "wait 1");
        GameManager gm = TestGame.Find<GameManager>();

        TestGame.Run("toggle LightSaber");
        Assert.True(Shown("lockedButton"));
        TestGame.Run("toggle Katana");
        Assert.True(Shown("dailyPrizeButton"));
        // The previous printer is kept and put back straight after the two commands; the test only
        // needs the OpenURL line that VisitWeaponSite logs.
        var log = new List<string>();
        Action<string> print = Engine.Log;
        Engine.Log = s => log.Add(s);
        TestGame.Run("toggle PartnerKnife", "call ShopManager.VisitWeaponSite");
        Engine.Log = print;
        Assert.True(Shown("getCoinsButton"));
        Assert.True(((GameObject)TestGame.Field<object>(WeaponPreview3D.Instance, "closedMark")).activeSelf);
        Assert.Contains("OpenURL https://example.com/partner-knife", log);

        // Scalpel costs three videos: each lowers the count, the last one gives it.
        TestGame.Run("toggle Scalpel");
        // Scalpel's price field holds the videos still owed: each watch lowers it, 2, 1, then 0,
        // and the last one makes it Selected.
        for (int left = 2; left >= 0; left--)
        {
            Assert.True(Shown("watchAdsButton"));
            TestGame.Run("call ShopManager.WatchAdsButton", "wait 0.2");
            Assert.Equal(Math.Max(left, 0), (int)Item("Scalpel").price);
        }
        Assert.Equal(ItemState.Selected, Item("Scalpel").state);

        TestGame.Run("toggle RocketAxe");
        Assert.True(Shown("buyButtonUSD"));
        // With no payment armed, the real-money buy leaves RocketAxe Closed.
        TestGame.Run("call ShopManager.BuyButtonUSD", "wait 0.2");
        Assert.Equal(ItemState.Closed, Item("RocketAxe").state);
        Assert.False(gm.LockPause); // the purchase screen's pause took the lock
        // With the payment armed, the second buy selects RocketAxe as weapon 30 and sets
        // coinsMultiplier to 3.
        UnityPurchasing.PayNextPurchaseForTest();
        TestGame.Run("call ShopManager.BuyButtonUSD", "wait 0.2");
        Assert.Equal(ItemState.Selected, Item("RocketAxe").state);
        Assert.Equal(30, (int)TestGame.Field<object>(gm, "curWeaponIndex"));
        Assert.Equal(3, (int)TestGame.Field<object>(gm, "coinsMultiplier"));

        // The list shows the selected weapon's page; a leftward drag pages on, a short one snaps back.
        AutoScroller scroller = TestGame.Find<AutoScroller>();
        TestGame.Run("wait 1.5");
        Assert.Equal("M", TestGame.Field<object>(scroller, "state").ToString());
        TestGame.Run("swipe 900 900 100 900", "wait 1.5");
        Assert.Equal("H", TestGame.Field<object>(scroller, "state").ToString());
        TestGame.Run("swipe 500 900 480 900", "wait 1.5");
        Assert.Equal("H", TestGame.Field<object>(scroller, "state").ToString());
        Assert.Equal(-1990f, ((RectTransform)TestGame.Field<object>(scroller, "rect")).offsetMin.x, 1);
    }

    [Fact]
    public void ShopTutorialPlaysTheDemoAndLocksTheList()
    {
        TestGame.Start();
        // The tutorial flags are left on here, so opening the weapons shop starts the shop
        // tutorial.
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false", "call GuiManager.ButtonWeapons", "wait 0.2");
        RectTransform rect = (RectTransform)TestGame.Field<object>(TestGame.Find<AutoScroller>(), "rect");
        Assert.Equal(-1990f, rect.offsetMin.x, 1);
        // After the long swipe and four seconds of the demo, the list sits at offset 0 and the
        // scroller state reads "L".
        TestGame.Run("swipe 900 900 100 900", "wait 4");
        Assert.Equal(0f, rect.offsetMin.x, 1);
        Assert.Equal("L", TestGame.Field<object>(TestGame.Find<AutoScroller>(), "state").ToString());
    }

    [Fact]
    public void SalePriceIsTruncatedShownAndCharged()
    {
        StartPastTutorials();
        GameManager gm = TestGame.Find<GameManager>();
        ShopItem sale = Data().GetNowSale();
        // A price of 255 gives a sale price of 255 * 0.7 = 178.5, cut to 178; exactly 178 coins
        // must be enough, and buying must leave 0, so the charge uses the same cut price.
        sale.price = 255;
        gm.Coins = 178;
        TestGame.Run("call GuiManager.ButtonWeapons", "wait 0.1", "toggle " + sale.name);
        Assert.Equal("178", sale.priceText.text);
        Assert.True(Shown("buyButton"));
        TestGame.Run("call ShopManager.BuyButton");
        Assert.Equal(0, gm.Coins);
        Assert.Equal(ItemState.Selected, sale.state);
        // Buying the sale item clears its sale flag.
        Assert.False(sale.isNowSale);
    }

    [Fact]
    public void SavedListsFromAnOlderShopGrowToTheItemCount()
    {
        string dir = StartPastTutorials();
        GameManager gm = TestGame.Find<GameManager>();
        PlayerData pd = gm.playerData;
        // Cutting entries 40..101 shrinks the saved lists from 102 to 40, like a save from a
        // shorter shop; item 5 is then marked Open and new.
        pd.weaponStates.RemoveRange(40, 62);
        pd.weaponsNovelty.RemoveRange(40, 62);
        pd.weaponsSale.RemoveRange(40, 62);
        pd.weaponStates[5] = ItemState.Open;
        pd.weaponsNovelty[5] = true;
        // Only two ads prices are saved; after the relaunch the list grows to 10, items 3 and 7
        // take the saved 1 and 2, and item 15 has 5.
        pd.weaponsAdsPrice = new List<float> { 1f, 2f };
        gm.SavePlayerData();

        TestGame.Relaunch(dir);
        pd = TestGame.Find<GameManager>().playerData;
        // The grown lists hold 102 entries again; item 5 keeps its saved state and new mark, and
        // the added item 101 is Closed.
        Assert.Equal(102, pd.weaponStates.Count);
        Assert.Equal(102, pd.weaponsSale.Count);
        Assert.Equal(ItemState.Open, Data()[5].state);
        Assert.True(Data()[5].isNewImage.enabled);
        Assert.Equal(ItemState.Closed, Data()[101].state);
        Assert.Equal(10, pd.weaponsAdsPrice.Count);
        Assert.Equal(1f, Data()[3].price);
        Assert.Equal(2f, Data()[7].price);
        Assert.Equal(5f, Data()[15].price);
    }

    [Fact]
    public void VideoQuotaRunsOutIntoACooldownAndRefills()
    {
        StartPastTutorials();
        GameManager gm = TestGame.Find<GameManager>();
        // A fresh quota allows between 5 and 9 videos.
        Assert.True(gm.CheckVideoLimit());
        Assert.InRange(gm.playerDataU2.rewardVideoWatchingCount, 5, 9);

        // With one video left and the last one watched just now, this watch uses up the quota and
        // sets a cooldown of 5 to 69 minutes.
        gm.playerDataU2.rewardVideoWatchingCount = 1;
        gm.playerDataU2.lastRewardVideoWatching = DateTime.UtcNow;
        TestGame.Run("call GuiManager.ButtonGoldenShop", "call GoldenShopControl.GetCoinsButton", "wait 0.2",
                     "call GoldenShopControl.ButtonEarnedGoldOk", "wait 0.5");
        int minutes = gm.playerDataU2.nextRewardVideoWatchingMinutes;
        Assert.InRange(minutes, 5, 69);
        int coins = gm.Coins;
        // During the cooldown another watch adds no coins and shows the cooldown popup.
        TestGame.Run("call GoldenShopControl.GetCoinsButton", "wait 0.2");
        Assert.Equal(coins, gm.Coins);
        Assert.True(((GameObject)TestGame.Field<object>(TestGame.Find<GuiManager>(), "popUpWatchingVideoCD")).activeSelf);

        // One minute short of the cooldown the limit still blocks; at exactly minutes elapsed it
        // opens and the count refills to 5..9.
        gm.playerDataU2.lastRewardVideoWatching = DateTime.UtcNow.AddMinutes(-minutes + 1);
        Assert.False(gm.CheckVideoLimit());
        gm.playerDataU2.lastRewardVideoWatching = DateTime.UtcNow.AddMinutes(-minutes);
        Assert.True(gm.CheckVideoLimit());
        Assert.InRange(gm.playerDataU2.rewardVideoWatchingCount, 5, 9);
    }

    [Fact]
    public void CoinVideoTimeComesBackInLocalTime()
    {
        // Tokyo (UTC+9): the last video's time is stored and compared in local time, so the tier
        // after a relaunch starts again from 100.
        string tz = Environment.GetEnvironmentVariable("TZ");
        // TimeZoneInfo caches the local zone, so the cache is cleared after changing TZ; the
        // finally block restores TZ and clears it again for later tests.
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try
        {
            string dir = StartPastTutorials();
            TestGame.Run("call GuiManager.ButtonGoldenShop", "call GoldenShopControl.GetCoinsButton", "wait 0.2",
                         "call GoldenShopControl.ButtonEarnedGoldOk", "wait 0.5", "quit");
            TestGame.Relaunch(dir);
            TestGame.Run("call GuiManager.ButtonGoldenShop");
            // "100" is the lowest tier in CoinVideoRewardGrowsWithTimeSinceTheLastOne, reached
            // when under five minutes have passed.
            Assert.Equal("100", TestGame.Field<Text>(TestGame.Find<GoldenShopControl>(), "coinsRewardText").text);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void GoldenShopPaysVideosAndPaidPacksOnly()
    {
        StartPastTutorials();
        GameManager gm = TestGame.Find<GameManager>();
        GuiManager gui = TestGame.Find<GuiManager>();
        // Without a connection the golden shop shows the no-connection popup instead; once it is
        // dismissed and the network is back, the shop opens as a modal.
        Application.internetReachability = NetworkReachability.NotReachable;
        TestGame.Run("call GuiManager.ButtonGoldenShop");
        Assert.True(((Transform)TestGame.Field<object>(gui, "popUpNoConnection")).gameObject.activeSelf);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        TestGame.Run("call GuiManager.ButtonConnectionInfoOk", "call GuiManager.ButtonGoldenShop");
        Assert.True(gui.IsAnyModalWindowOpened());

        GoldenShopControl shop = TestGame.Find<GoldenShopControl>();
        GameObject earned = (GameObject)TestGame.Field<object>(shop, "popupEarnedGold");
        TestGame.Run("call GoldenShopControl.GetCoinsButton", "wait 0.2");
        // 1099 is the starting 100 plus the 999 tier for a first video.
        Assert.Equal(1099, gm.Coins);
        Assert.True(earned.activeSelf);
        TestGame.Run("call GoldenShopControl.ButtonEarnedGoldOk", "wait 0.5");
        Assert.False(earned.activeSelf);

        // None of these unpaid buys or the restore changes coins or flags, and the
        // restore-complete popup stays hidden.
        TestGame.Run("call GoldenShopControl.ButtonGetCoinsPack 1", "wait 0.2", "call GoldenShopControl.ButtonGetWeaponsPack 3",
                     "wait 0.2", "call GoldenShopControl.ButtonNoAds", "wait 0.2", "call GuiManager.ButtonRestoreIAP", "wait 0.2");
        Assert.Equal(1099, gm.Coins);
        Assert.False(gm.playerData.weaponsPack3 || gm.playerData.noAds);
        Assert.False(((Transform)TestGame.Field<object>(gui, "popUpRestoreComplete")).gameObject.activeSelf);

        // No-ads is the starter pack: coins and the video-priced weapons too.
        UnityPurchasing.PayNextPurchaseForTest();
        TestGame.Run("call GoldenShopControl.ButtonNoAds", "wait 0.2");
        Assert.True(gm.playerData.noAds && gm.playerData.starterPack);
        Assert.False(((Transform)TestGame.Field<object>(gui, "noAdsButton")).gameObject.activeSelf);
        // The starter pack adds 5000 coins, 1099 to 6099, and hides the no-ads button.
        Assert.Equal(6099, gm.Coins);
        Assert.Equal(ItemState.Open, Item("Scalpel").state);

        UnityPurchasing.PayNextPurchaseForTest();
        TestGame.Run("call GoldenShopControl.ButtonGetCoinsPack 1", "wait 0.2");
        // Coins pack 1 adds 50000: 6099 to 56099.
        Assert.Equal(56099, gm.Coins);
        Assert.True(((GameObject)TestGame.Field<object>(shop, "popupBuyGold")).activeSelf);
        UnityPurchasing.PayNextPurchaseForTest();
        TestGame.Run("call GoldenShopControl.ButtonGetWeaponsPack 3", "wait 0.2");
        Assert.True(gm.playerData.weaponsPack3);
        // Weapons pack 3 opens items 26, 29, 10 and 27 (any state but Closed counts), hides its
        // own button and shows the completion popup.
        foreach (int i in new[] { 26, 29, 10, 27 }) Assert.NotEqual(ItemState.Closed, Data()[i].state);
        Assert.False(((GameObject)TestGame.Field<object>(shop, "weaponsPack3Button")).activeSelf);
        Assert.True(((GameObject)TestGame.Field<object>(shop, "popupComplete")).activeSelf);
        TestGame.Run("call GoldenShopControl.ButtonBuyComplete", "call GoldenShopControl.ButtonBuyGoldOk", "wait 0.5");
        Assert.False(((GameObject)TestGame.Field<object>(shop, "popupComplete")).activeSelf);
        Assert.False(((GameObject)TestGame.Field<object>(shop, "popupBuyGold")).activeSelf);
    }

    [Fact]
    public void CoinVideoRewardGrowsWithTimeSinceTheLastOne()
    {
        StartPastTutorials();
        GameManager gm = TestGame.Find<GameManager>();
        TestGame.Run("call GuiManager.ButtonGoldenShop");
        // Each pair is the minutes since lastShopGetCoins and the coins expected: 4 gives 100, 6
        // gives 200, 31 gives 500, and 721 (12 hours and a minute) gives 999. This timer is
        // playerData.lastShopGetCoins in local time, apart from the quota's UTC
        // lastRewardVideoWatching.
        foreach (var tier in new[] { Tuple.Create(4, 100), Tuple.Create(6, 200), Tuple.Create(31, 500), Tuple.Create(12 * 60 + 1, 999) })
        {
            gm.playerData.lastShopGetCoins = DateTime.Now.AddMinutes(-tier.Item1);
            int coins = gm.Coins;
            TestGame.Run("call GoldenShopControl.GetCoinsButton", "wait 0.2", "call GoldenShopControl.ButtonEarnedGoldOk");
            Assert.Equal(coins + tier.Item2, gm.Coins);
        }
        // The last watch happened just now, so the label is back at the lowest tier.
        Assert.Equal("100", ((Text)TestGame.Field<object>(TestGame.Find<GoldenShopControl>(), "coinsRewardText")).text);
    }
}
