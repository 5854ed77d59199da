using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Gold shop, videos for gold, Gold Rush, the event card and no-ads, as the Host joins them: a new
/// guest in the menu against the game server stand-in. The store answers not paid unless the test
/// sets a product paid.
/// </summary>
[Collection("Engine")]
public class ShopTests : IDisposable
{
    private readonly GameFlow _flow = new GameFlow();

    public void Dispose()
    {
        foreach (var id in new[] { "gold_1", "gold_2", "premium", "no_ads" }) UnityPurchasing.SetPaidForTests(id, false);
        _flow.Dispose();
    }

    [Fact]
    public void GoldShopGivesGoldOnlyWhenPaid()
    {
        var menu = _flow.SignInToMenu();
        var shop = menu.goldShop;
        shop.OpenWithCallback(null);
        Engine.Frame();
        GoldShopCard gold1 = shop.goldShopCards[0], premium = Card("premium");
        Assert.Equal("0.99", gold1.PriceText.text);
        Assert.Equal("USD", gold1.CashType.text);
        Assert.Equal(DataManager.NumberFormatter(DataManager.Settings["gold_1"]), gold1.RewardText.text);

        // Not paid: no gold, nothing sent.
        int money = DataManager.User.Money;
        var printed = GameFlow.Printed(() => { gold1.BuyGold(); premium.BuyPremium(); Engine.RunFor(0.5f); });
        Assert.Contains("No buy gold_1", printed);
        Assert.DoesNotContain("main: (0,8)", printed);
        Assert.Equal(money, DataManager.User.Money);
        Assert.False(AdManager.AdsDisable);

        // Paid: the server's answer is the gold shown; premium also turns ads off.
        UnityPurchasing.SetPaidForTests("gold_1", true);
        gold1.BuyGold();
        money += DataManager.Settings["gold_1"];
        Assert.True(GameFlow.Run(() => DataManager.User.Money == money));
        Assert.Equal(DataManager.NumberFormatter(money), menu.Money.text);
        Assert.Equal(menu.Money.text, shop.UserGoldText.text);
        UnityPurchasing.SetPaidForTests("premium", true);
        premium.BuyPremium();
        Assert.True(GameFlow.Run(() => AdManager.AdsDisable));
        Assert.Equal(money + DataManager.Settings["premium"], GameFlow.Record().Money);

        // A shop short of gold buys the smallest card that covers what is missing.
        UnityPurchasing.SetPaidForTests("gold_2", true);
        bool called = false;
        printed = GameFlow.Printed(() =>
        {
            shop.SelectNecessaryGoldCard(DataManager.Settings["gold_1"], () => called = true);
            Assert.True(GameFlow.Run(() => called));
        });
        Assert.Contains("InAppShop purchase: gold_2", printed);
    }

    [Fact]
    public void VideoCardGivesGoldUpToTheLimit()
    {
        _flow.SignInToMenu().goldShop.OpenWithCallback(null);
        var video = Card("gold_video");
        int money = DataManager.User.Money, reward = DataManager.Settings["gold_video"], limit = DataManager.Settings["adsWatchLimit"];
        for (int i = 1; i <= limit; i++)
        {
            video.WatchAds();
            Assert.True(GameFlow.Run(() => DataManager.User.Money == money + i * reward));
        }
        Assert.Equal(limit, PlayerPrefs.GetInt("adsWatchAttemptKey", 0));

        // Past the limit: the timer, and no gold.
        video.WatchAds();
        Engine.RunFor(0.5f);
        Assert.True(video.isTimerOn);
        Assert.Matches(@"^00:[0-5]\d:\d\d$", video.Timer.text);
        Assert.Equal(money + limit * reward, DataManager.User.Money);
    }

    [Fact]
    public void GoldRushGivesGoldOncePerTime()
    {
        var menu = _flow.SignInToMenu();
        var rush = GameFlow.Find<GoldRushEventObject>();
        int money = DataManager.User.Money + DataManager.Settings["gold_rush"];
        rush.WatchAds();
        Assert.True(GameFlow.Run(() => DataManager.User.Money == money));
        Assert.Equal(DataManager.NumberFormatter(money), menu.Money.text);

        rush.WatchAds();
        Engine.RunFor(0.5f);
        Assert.Matches(@"^\d+m \d+s$", rush.Timer.text);
        Assert.Equal(money, DataManager.User.Money);
    }

    [Fact]
    public void GoldRushCountdownGoesOnAfterTheRegionChanges()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            _flow.SignInToMenu();
            GameFlow.Find<GoldRushEventObject>().WatchAds();
            Assert.True(GameFlow.Run(() => GameFlow.Find<GoldRushEventObject>().isTimerOn));

            // The next start, in another region: the countdown still runs.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            _flow.SignInToMenu();
            Assert.True(GameFlow.Find<GoldRushEventObject>().isTimerOn);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void EventCardShowsUntilClosed()
    {
        var card = _flow.SignInToMenu().halloweenCard;
        // On the menu: shown while the event runs and was not closed.
        Assert.Equal(EventsManager.GetEventStatus(card.eventName), card.gameObject.activeSelf);

        card.OpenHalloweenCard();
        Assert.True(card.gameObject.activeSelf);
        card.Close();
        Assert.False(card.gameObject.activeSelf);
        // The card's own event keeps the state, so the menu does not show it again.
        Assert.True(EventsManager.GetState(card.eventName, 0));
        card.Init(false);
        Assert.False(card.gameObject.activeSelf);
    }

    [Fact]
    public void RemoveAdsOnlyWhenPaid()
    {
        var menu = _flow.SignInToMenu();
        // The menu asked for an interstitial and went on.
        Assert.True(AdManager.IsInterstitialLoaded);

        menu.ClickShop();
        menu.ClickOptions();
        var options = GameFlow.Find<OptionsWindow>();
        var printed = GameFlow.Printed(() => { options.ClickNoAds(); options.RestorePurchasing(); });
        Assert.Contains("No buy no_ads", printed);
        Assert.DoesNotContain("InAppShop purchase:", printed);
        Assert.False(AdManager.AdsDisable);

        UnityPurchasing.SetPaidForTests("no_ads", true);
        Card("no_ads").BuyNoAds();
        Assert.True(AdManager.AdsDisable);
        Assert.Equal(1, PlayerPrefs.GetInt("noAds", 0));
        bool went = false;
        AdManager.ShowInterstitial(() => went = true);
        Assert.True(went);

        // The menu again: no interstitial asked for, and it still goes on.
        printed = GameFlow.Printed(() =>
        {
            SceneManager.LoadScene((int)Scenes.Main);
            Engine.Frame();
            GameFlow.WaitForMenu();
        });
        Assert.NotEqual(menu, MainController.instance);
        Assert.DoesNotContain("RequestInterstitial", printed);
    }

    private static GoldShopCard Card(string key)
    {
        return MainController.instance.goldShop.goldShopCards.Find(c => c.googleKey == key);
    }
}
