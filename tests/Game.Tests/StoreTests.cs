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
    static WalletController MenuWallet() => Host.Wallet(Object.FindObjectOfType<MainMenuCanvas>());
    static T Open<T>() where T : Alert => AlertManager.Instance.OpenedAlerts.OfType<T>().LastOrDefault();

    static StoreCard Card(string section, string title) => Store.GetComponentsInChildren<StoreCard>().First(c =>
        c.transform.parent.parent.name == section && c.titleLabel.text == title);

    static void Tap(Component c) { c.GetComponent<AnimatedButton>().Click(); Player.Tick(); }

    [Fact]
    public void TheWalletAndTheNotEnoughAlertsOpenTheStoreFocusedWithPricedCards()
    {
        var wallet = MenuWallet();
        Player.Tick();
        Tap(wallet);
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
        Open<AlertNotEnoughCoins>().OnButtonSuccess();
        float coins = Store.storeController.scrollRect.verticalNormalizedPosition;
        Tap(Card("PassivePowerUps", "Remove Ads"));
        Open<AlertNotEnoughGems>().OnButtonSuccess();
        float gems = Store.storeController.scrollRect.verticalNormalizedPosition;
        Assert.True(coins < gems && gems < 1, coins + " " + gems);
        Assert.Equal(0, WalletManager.Instance.Coins);
        Assert.False(PowerUpsManager.Instance.OwnsPowerUp("active_always_perfect"));
        Player.Run(1);
        Assert.Empty(AlertManager.Instance.OpenedAlerts);
        NoNewExceptions();
    }
}
