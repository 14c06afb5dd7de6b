using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing.StandIn;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The store screen, power-ups, coins and gems packages and the subscription, from the start, against the server stand-in.</summary>
public class StoreTests : GameTest, IClassFixture<ServerFixture>
{
    int errors;

    public StoreTests()
    {
        StartApp();
        Assert.True(Player.RunUntil(() => StoreManager.Instance.PricingData != null && InAppPurchaseManager.Instance.FindProduct("subscription_month") != null, 20), "pricing or products did not load");
        Player.Run(2); // the loading canvas finishes and presents the menu
        errors = Player.Exceptions.Count;
    }

    void NoNewExceptions() => Assert.True(errors == Player.Exceptions.Count, string.Join("\n", Player.Exceptions.Skip(errors)));

    static StoreCanvas Store => Object.FindObjectOfType<StoreCanvas>();
    static WalletController MenuWallet()
    {
        var wallet = Host.Wallet(Object.FindObjectOfType<MainMenuCanvas>());
        Player.Tick();
        return wallet;
    }
    static T Open<T>() where T : Alert => AlertManager.Instance.OpenedAlerts.OfType<T>().LastOrDefault();

    static StoreCard Card(string section, string title) => Store.GetComponentsInChildren<StoreCard>().First(c =>
        c.transform.parent.parent.name == section && c.titleLabel.text == title);

    /// <summary>Taps the component's own button, or its child button of that name, as the player would.</summary>
    internal static void Tap(Component c, string name = null)
    {
        (name == null ? c.GetComponent<AnimatedButton>() : c.GetComponentsInChildren<AnimatedButton>().First(b => b.name == name)).Click();
        Player.Tick();
    }

    [Fact]
    public void TheWalletAndTheNotEnoughAlertsOpenTheStoreFocusedWithPricedCards()
    {
        Tap(MenuWallet());
        Assert.True(Store.IsVisible && Store.IsPresented);
        Player.Run(1);

        // The server's prices: power-ups in coins or gems, coins packages in gems; gems at the platform store's price.
        Assert.Equal("300", Card("ActivePowerUps", "Always Perfect").priceLabel.text);
        Assert.Equal("30", Card("PassivePowerUps", "Remove Ads").priceLabel.text);
        Assert.Equal("25", Card("Coins", "1.5K").priceLabel.text);
        Assert.Equal("$0.99", Card("Gems", "300").priceLabel.text);
        Assert.Equal(3, Store.GetComponentsInChildren<StoreCard>().Count(c => c.transform.parent.parent.name == "Gems"));

        // Short of coins: the not-enough-coins alert leads to the coins section; short of gems, to the gems section.
        Tap(Card("ActivePowerUps", "Always Perfect"));
        Tap(Open<AlertNotEnoughCoins>(), "Store");
        float coins = Store.storeController.scrollRect.verticalNormalizedPosition;
        Tap(Card("PassivePowerUps", "Remove Ads"));
        Tap(Open<AlertNotEnoughGems>(), "Store");
        float gems = Store.storeController.scrollRect.verticalNormalizedPosition;
        Assert.True(coins < gems && gems < 1, coins + " " + gems);
        Assert.Equal(0, WalletManager.Instance.Coins);
        Assert.False(PowerUpsManager.Instance.OwnsPowerUp("active_always_perfect"));
        Player.Run(1);
        Assert.Empty(AlertManager.Instance.OpenedAlerts);
        NoNewExceptions();
    }

    [Fact]
    public void GemsAndTheSubscriptionStayUnpaidUntilTheStorePays()
    {
        var settingsButton = new GameObject("SettingsSubscriptionButton").AddComponent<SettingsSubscriptionButton>();
        Tap(MenuWallet());
        Player.Run(1);
        Assert.False(settingsButton.gameObject.activeSelf);

        // Billing answers unpaid: the failure message, and no gems.
        Tap(Card("Gems", "300"));
        var message = Open<AlertMessage>();
        Assert.Equal("Purchase failed", message.titleLabel.text);
        Tap(message, "OK");
        Assert.Equal(0, WalletManager.Instance.Gems);
        StoreStandIn.PayNextPurchase();
        Tap(Card("Gems", "300"));
        Assert.Equal(300, WalletManager.Instance.Gems);
        Assert.Equal(300, Open<AlertReceiveGems>().amount);
        Assert.True(Player.RunUntil(() => Open<AlertReceiveGems>() == null, 10), "the chest did not close");

        var subscription = SubscriptionCanvas.Instance;
        subscription.Present();
        Player.Run(1);
        var month = subscription.GetComponentsInChildren<SubscriptionButton>().First(b => b.period == SubscriptionButton.SubscriptionPeriod.Month);
        Tap(month, "Buy");
        Tap(Open<AlertMessage>(), "OK");
        Assert.False(InAppPurchaseManager.Instance.IsSubscribed);
        Assert.True(subscription.IsPresented);
        Assert.True(MoPubManager.StandInBannerShown["banner-unit"]);

        // Paid: subscribed, ads off, the store without its subscription section, the screen closed, the settings button shown.
        StoreStandIn.PayNextPurchase();
        Tap(month, "Buy");
        Assert.True(InAppPurchaseManager.Instance.IsSubscribed && UserPreferences.GetBool("active_subscription"));
        Assert.False(MoPubManager.StandInBannerShown["banner-unit"]);
        Assert.False(subscription.IsPresented || subscription.IsVisible);
        Assert.False(Store.storeController.signatureContainer.activeSelf);
        Assert.Equal(3280, Store.storeController.scrollRect.content.sizeDelta.y);
        Assert.True(settingsButton.gameObject.activeSelf);
        Assert.Equal(new[] { "gems_300:declined", "gems_300:paid", "subscription_month:declined", "subscription_month:paid" }, StoreStandIn.Purchases);

        // Restoring gives the owned subscription back to a device that lost it.
        UserPreferences.SetBool("active_subscription", false);
        InAppPurchaseManager.Instance.RestorePurchases();
        Player.Tick();
        Assert.True(InAppPurchaseManager.Instance.IsSubscribed);
        Assert.Equal(300, WalletManager.Instance.Gems);
        NoNewExceptions();
    }
}
