/*
 * Buys market items through the host's taps and through raised store callbacks, then checks coins,
 * item levels, icons and alerts, and in some tests the game that follows. OpenMarket starts a
 * fresh game with help and hints off and opens the market from the map. Its optional settings
 * action runs before the scene is built, which is how tests set the store's price and
 * reachability. Raise takes a private static delegate of OpenIABEventManager by name, invokes it
 * as a store answer would arrive, then runs one frame so the game reacts.
 */
using System;
using System.Reflection;
using OnePF;
using UnityEngine;
using Xunit;

public class MarketTests
{
    /// <summary>
    /// These shortcuts are read afresh on each use, because every Play.Start rebuilds the scene and
    /// resets the UserData instance.
    /// </summary>
    static PanelMarket M => Scene.Market;
    static int Coins => UserData.Instance.coins;

    static void OpenMarket(string prefs, Action settings = null)
    {
        Play.Start(prefs + " showHelp=0 showHint=0", settings: settings);
        Play.Run("wait 1", "tap Canvas/PanelMap/ButtonMarket", "wait 1");
    }

    /// <summary>
    /// Tells whether the Level n icon under an item is active; icons are numbered from 1.
    /// </summary>
    static bool Icon(string item, int n) => Commands.Find("Canvas/PanelMarket/" + item + "/Level" + n + "/Icon").activeSelf;

    static void Raise(string field, params object[] args)
    {
        // The field is private and static, so it is found by reflection. Play.Start nulls these
        // fields, so the call works only if the game has subscribed since then.
        var handler = (Delegate)typeof(OpenIABEventManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        handler.DynamicInvoke(args);
        Engine.RunFrame();
    }

    [Fact]
    public void UpgradesBoughtAtListedPrices_ChangeTheNextGame()
    {
        OpenMarket("coins=5000 level=9");
        int coins = Coins;
        foreach (MarketItem item in new[] { M.marketManaBottle, M.marketStageTime, M.marketTimeFreeze })
        {
            // The label shows priceList[1], the price of going from level 0 to 1, and each tap
            // takes exactly that from the running total.
            Assert.Equal(item.priceList[1].ToString(), item.priceLabel.text);
            coins -= (int)item.priceList[1];
            Play.Run("tap Canvas/PanelMarket/" + item.name + "/Button");
            Assert.Equal(coins, Coins);
            Assert.Equal(1, item.level);
            // Icons fill up to level + 1: after the first purchase icon 2 is on and icon 3 is off.
            Assert.True(Icon(item.name, 2));
            Assert.False(Icon(item.name, 3));
        }
        // The coins label is compared only after a second has passed.
        Play.Run("wait 1");
        Assert.Equal(coins.ToString(), M.coinsLabel.text);
        Assert.Equal((1, 1, 1), (UserData.Instance.manaLevel, UserData.Instance.timeLevel, UserData.Instance.freezeLevel));

        // A second mana level costs more than the coins left, so the tap opens the no-credit alert
        // and spends nothing.
        Play.Run("tap Canvas/PanelMarket/ManaBottle/Button");
        Assert.Equal(Lang.Translate(Lang.NoCredit), Scene.Alert.title.text);
        Assert.Equal(coins, Coins);

        Play.Run("tap Canvas/PanelAlert/ButtonOK", "tap Canvas/PanelMarket/ButtonBack", "wait 1",
            "tap Canvas/PanelMap/Stage4/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 2");
        // In the stage that follows, max mana, initial time and freeze time come from each item's
        // valueList[1], and level 1 mana exceeds level 0.
        Assert.Equal(M.marketManaBottle.valueList[1], Scene.Mana.maxMana);
        Assert.Equal(M.marketStageTime.valueList[1], Scene.Clock.initialTime);
        Assert.Equal(M.marketTimeFreeze.valueList[1], (int)Scene.Freezer.timeFreezing);
        Assert.True(Scene.Mana.maxMana > M.marketManaBottle.valueList[0]);
    }

    [Fact]
    public void StoreItems_PricedByTheStore_UnpaidBuyErrors_UnreachableSaysSo_StarterRefused()
    {
        OpenMarket("coins=5000", () => OpenIAB.price = "$4.56");
        // Every store item shows the store's price string, not a listed price, and its buy button
        // is visible.
        foreach (MarketItem item in new[] { M.marketCoinPack1, M.marketCoinPack2, M.marketCoinPack3, M.marketStarterPack, M.marketTurtleGolden })
        {
            Assert.Equal(OpenIAB.price, item.priceLabel.text);
            Assert.True(item.button.gameObject.activeSelf);
        }
        // A coin pack tap that the store does not complete shows the market error and leaves the
        // coins at 5000.
        Play.Run("tap Canvas/PanelMarket/CoinPack1/Button");
        Assert.Equal(Lang.Translate(Lang.MarketError), Scene.Alert.message.text);
        Assert.Equal(5000, Coins);

        // upgrades past what the pack gives: the paid starter pack is refused
        Play.Run("tap Canvas/PanelAlert/ButtonOK", "tap Canvas/PanelMarket/ManaBottle/Button", "tap Canvas/PanelMarket/ManaBottle/Button");
        int coins = Coins;
        // Two mana taps lift mana past level 1, so a starter pack reported as bought is refused
        // with the Sorry alert: no coins are added and the pack stays incomplete.
        Raise("purchaseSucceededEvent", new Purchase { Sku = AndroidBuy.SKU_STARTER });
        Assert.Equal(Lang.Translate(Lang.Sorry), Scene.Alert.title.text);
        Assert.Equal(coins, Coins);
        Assert.False(UserData.Instance.starterPackComplete);

        // with the store out of reach, the items say so; Retry asks the store again and they say so again
        OpenMarket("coins=5000", () => OpenIAB.storeReachable = false);
        MarketItem[] items = { M.marketCoinPack1, M.marketCoinPack2, M.marketCoinPack3, M.marketStarterPack, M.marketTurtleGolden };
        Assert.All(items, item => Assert.True(item.connectionLabel.activeSelf && item.messageConnection.text == Lang.Translate(Lang.InternetConnectionFail)));
        // Counts the queryInventory log lines, so Retry can be shown to ask the store exactly once
        // more.
        int queries = Play.Log.FindAll(l => l.StartsWith("OpenIAB.queryInventory")).Count;
        Play.Run("tap Canvas/PanelMarket/CoinPack1/Connection/ButtonRetry");
        Assert.Equal(queries + 1, Play.Log.FindAll(l => l.StartsWith("OpenIAB.queryInventory")).Count);
        Assert.All(items, item => Assert.True(item.connectionLabel.activeSelf && item.messageConnection.text == Lang.Translate(Lang.InternetConnectionFail)));
        // The store's price string never reached the labels while the store was unreachable.
        Assert.NotEqual(OpenIAB.price, M.marketCoinPack1.priceLabel.text);
    }

    [Fact]
    public void RewardedAd_OncePerDayInMarket_VideoAdAfterGameOversPastFirstStages()
    {
        // The market's rewarded ad pays ADS_EARNED_COINS at once. When the market is opened again,
        // the ad item is hidden and the 24-hour glow shows.
        OpenMarket("coins=300");
        Play.Run("tap Canvas/PanelMarket/ButtonAds");
        Assert.Equal(string.Format(Lang.Translate(Lang.EarnCoins), GameData.ADS_EARNED_COINS), Scene.Alert.message.text);
        Assert.Equal(300 + GameData.ADS_EARNED_COINS, Coins);
        Play.Run("tap Canvas/PanelAlert/ButtonOK", "wait 1", "tap Canvas/PanelMarket/ButtonBack", "tap Canvas/PanelMap/ButtonMarket");
        Assert.False(M.marketUnityAds.activeSelf);
        Assert.True(M.glow24Hs.activeSelf);

        // Plays MAX_COUNTER_ADS quick game overs at STAGES_NO_ADS and at the level after it; only
        // the later level logs a video ad.
        foreach (int level in new[] { GameData.STAGES_NO_ADS, GameData.STAGES_NO_ADS + 1 })
        {
            Play.Start("coins=0 showHelp=0 showHint=0 level=" + level);
            for (int game = 0; game < GameData.MAX_COUNTER_ADS; game++)
            {
                Play.Run("wait 1", "tap Canvas/PanelMap/Stage2/Play", "tap Canvas/PanelProgressPopUP/ButtonContinue", "wait 2");
                // Setting the clock to one second makes time run out, and with no coins the alert
                // leads to game over.
                Scene.Clock._timeCount = 1;
                Play.Run("wait 2", "tap Canvas/PanelAlert/ButtonOK", "wait 3", "tap Canvas/PanelGameOver/ButtonMap", "wait 1");
                Assert.True(Scene.Map.gameObject.activeSelf);
            }
            // Counts the Advertisement.Show log lines for the controller's video placement.
            int videos = Play.Log.FindAll(l => l.StartsWith("Advertisement.Show: " + Scene.Game.adsController.videoPlacement)).Count;
            Assert.Equal(level > GameData.STAGES_NO_ADS ? 1 : 0, videos);
        }
    }

    [Fact]
    public void Upgrades_CostTheNextLevelsPrice_StopAtMaxLevel_IconsFillUpToTheLevel()
    {
        // 40000 coins cover every level of the time freeze.
        OpenMarket("coins=40000");
        MarketItem item = M.marketTimeFreeze;
        int coins = Coins;
        // level runs from 1 to the last index of upgradeLevels; each tap pays priceList[level] and
        // sets freezeLevel to level.
        for (int level = 1; level < item.upgradeLevels.Length; level++)
        {
            Assert.Equal(item.priceList[level], item.priceNext);
            coins -= (int)item.priceList[level];
            Play.Run("tap Canvas/PanelMarket/TimeFreeze/Button");
            Assert.Equal(coins, Coins);
            Assert.Equal(level, UserData.Instance.freezeLevel);
            for (int n = 1; n <= item.upgradeLevels.Length; n++)
            {
                // Icons 1 to level + 1 are on and the rest are off.
                Assert.Equal(n <= level + 1, Icon("TimeFreeze", n));
            }
        }
        Assert.True(item.complete);
        Assert.False(item.button.gameObject.activeSelf);
        Assert.True(item.readyIcon.activeSelf);
        // At max level priceNext stays at the last price instead of running past the list.
        Assert.Equal(item.priceList[item.upgradeLevels.Length - 1], item.priceNext);
    }

    [Fact]
    public void StoreAnswers_CancelAndErrorMessages_PaidPacksAndStarterPackGranted()
    {
        OpenMarket("coins=100 manaLevel=1");
        // Raises the store's failure callback with a code and a message. Code -1005 shows the
        // cancelled text and -1004 the general error, and the two texts differ.
        Raise("purchaseFailedEvent", -1005, "cancelled");
        Assert.Equal(Lang.Translate(Lang.MarketCancelled), Scene.Alert.message.text);
        Raise("purchaseFailedEvent", -1004, "other");
        Assert.Equal(Lang.Translate(Lang.MarketError), Scene.Alert.message.text);
        Assert.NotEqual(Lang.Translate(Lang.MarketCancelled), Lang.Translate(Lang.MarketError));

        // A bought 1K pack adds COINS_PACK1 to the coins.
        Raise("purchaseSucceededEvent", new Purchase { Sku = AndroidBuy.SKU_1K });
        Assert.Equal(100 + GameData.COINS_PACK1, Coins);

        // level 1 upgrades are what the pack itself gives: not refused
        Raise("purchaseSucceededEvent", new Purchase { Sku = AndroidBuy.SKU_STARTER });
        // The starter pack adds its coins, marks itself complete, keeps every upgrade at level 1
        // and hides its button.
        Assert.Equal(100 + GameData.COINS_PACK1 + GameData.STARTER_PACK_COINS, Coins);
        Assert.True(UserData.Instance.starterPackComplete);
        Assert.Equal((1, 1, 1), (UserData.Instance.manaLevel, UserData.Instance.timeLevel, UserData.Instance.freezeLevel));
        Assert.False(M.marketStarterPack.button.gameObject.activeSelf);
    }
}
