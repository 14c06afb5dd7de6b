/*
 * Drives the store screen of an app started against the server fixture. Each test begins from
 * StartApp, with pricing and the subscription product loaded and the menu shown. Helpers find the
 * store canvas, the menu wallet, the newest open alert of a type, and a card by its section (its
 * grandparent's name) and title. Tests tap through buying gems, coins packages, power-ups and the
 * subscription with StoreStandIn. A purchase made without PayNextPurchase is recorded as declined.
 * StorePricingTests starts with the server out of reach to show cards stay unbuyable until the
 * store loads pricing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing.StandIn;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The store screen, power-ups, coins and gems packages and the subscription, from the start, against the server stand-in.</summary>
public class StoreTests : GameTest, IClassFixture<ServerFixture>
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this setup runs before every test in the class.
    /// </summary>
    public StoreTests()
    {
        StartApp();
        // The wait holds for up to 20 until both the server's pricing and the platform's
        // subscription product are present.
        Assert.True(Player.RunUntil(() => StoreManager.Instance.PricingData != null && InAppPurchaseManager.Instance.FindProduct("subscription_month") != null, 20), "pricing or products did not load");
        Player.Run(2); // the loading canvas finishes and presents the menu
    }


    static StoreCanvas Store => Object.FindObjectOfType<StoreCanvas>();
    static WalletController MenuWallet()
    {
        // One tick runs before the wallet is returned, so callers see it after a frame.
        var wallet = Host.Wallet(Object.FindObjectOfType<MainMenuCanvas>());
        Player.Tick();
        return wallet;
    }
    /// <summary>
    /// The most recently opened alert of type T, or null when none is open. The RunUntil waits on
    /// alerts closing rely on that null.
    /// </summary>
    static T Open<T>() where T : Alert => AlertManager.Instance.OpenedAlerts.OfType<T>().LastOrDefault();

    /// <summary>
    /// The section is matched against the card's grandparent name, such as "Gems" or "Coins". First
    /// throws when no card matches.
    /// </summary>
    static StoreCard Card(string section, string title) => Store.GetComponentsInChildren<StoreCard>().First(c =>
        c.transform.parent.parent.name == section && c.titleLabel.text == title);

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
        // Exactly three gems packages are listed.
        Assert.Equal(3, Store.GetComponentsInChildren<StoreCard>().Count(c => c.transform.parent.parent.name == "Gems"));
        Assert.Equal("Free trial, then $0.99 per month", Store.storeController.subscriptionPriceText.GetComponent<TMPro.TextMeshProUGUI>().text);

        // Short of coins: the not-enough-coins alert leads to the coins section; short of gems, to the gems section.
        Tap(Card("ActivePowerUps", "Always Perfect"));
        Tap(Open<AlertNotEnoughCoins>(), "Store");
        float coins = Store.storeController.scrollRect.verticalNormalizedPosition;
        Tap(Card("PassivePowerUps", "Remove Ads"));
        Tap(Open<AlertNotEnoughGems>(), "Store");
        float gems = Store.storeController.scrollRect.verticalNormalizedPosition;
        // In a Unity ScrollRect, 1 is the top. Both sections lie below the top, and the coins
        // section lies further down than gems.
        Assert.True(coins < gems && gems < 1, coins + " " + gems);
        Assert.Equal(0, WalletManager.Instance.Coins);
        Assert.False(PowerUpsManager.Instance.OwnsPowerUp("active_always_perfect"));
        Player.Run(1);
        // A second after the last tap, every alert has closed.
        Assert.Empty(AlertManager.Instance.OpenedAlerts);
        NoNewExceptions();
    }

    [Fact]
    public void GemsAndTheSubscriptionStayUnpaidUntilTheStorePays()
    {
        var settingsButton = SettingsCanvas.Instance.GetComponentInChildren<SettingsSubscriptionButton>();
        Tap(MenuWallet());
        Player.Run(1);
        // The settings subscription button stays hidden while there is no subscription.
        Assert.False(settingsButton.gameObject.activeSelf);

        // Billing answers unpaid: the failure message, and no gems.
        Tap(Card("Gems", "300"));
        var message = Open<AlertMessage>();
        Assert.Equal("Purchase failed", message.titleLabel.text);
        Tap(message, "OK");
        Assert.Equal(0, WalletManager.Instance.Gems);
        // PayNextPurchase lets the next platform purchase succeed. The recorded list below shows
        // the earlier attempt as declined.
        StoreStandIn.PayNextPurchase();
        Tap(Card("Gems", "300"));
        Assert.Equal(300, WalletManager.Instance.Gems);
        Assert.Equal(300, Open<AlertReceiveGems>().amount);
        Assert.True(Player.RunUntil(() => Open<AlertReceiveGems>() == null, 10), "the chest did not close");

        var subscription = SubscriptionCanvas.Instance;
        subscription.Present();
        Player.Run(1);
        var month = subscription.GetComponentsInChildren<SubscriptionButton>().First(b => b.period == SubscriptionButton.SubscriptionPeriod.Month);
        // The banner is showing before the subscription; once it is paid, the banner is reported
        // off.
        Assert.True(MoPubManager.StandInBannerShown["banner-unit"]);

        // Paid (an unpaid one fails as the gems did: see the premium kit's test): subscribed, ads off, the store without its subscription section, the screen closed, the settings button shown.
        StoreStandIn.PayNextPurchase();
        Tap(month, "Buy");
        Assert.True(InAppPurchaseManager.Instance.IsSubscribed && UserPreferences.GetBool("active_subscription"));
        Assert.False(MoPubManager.StandInBannerShown["banner-unit"]);
        Assert.False(subscription.IsPresented || subscription.IsVisible);
        Assert.False(Store.storeController.signatureContainer.activeSelf);
        Assert.Equal(3280, Store.storeController.scrollRect.content.sizeDelta.y);
        Assert.True(settingsButton.gameObject.activeSelf);
        Assert.False(Card("PassivePowerUps", "Remove Ads").GetComponent<AnimatedButton>().Interactable);
        // Every platform purchase is recorded in order with its outcome.
        Assert.Equal(new[] { "gems_300:declined", "gems_300:paid", "subscription_month:paid" }, StoreStandIn.Purchases);

        // Restoring gives the owned subscription back to a device that lost it.
        UserPreferences.SetBool("active_subscription", false);
        // The local flag is cleared first, so only the restore can set IsSubscribed again. Gems
        // stay at 300, so restoring does not grant the gems package a second time.
        InAppPurchaseManager.Instance.RestorePurchases();
        Player.Tick();
        Assert.True(InAppPurchaseManager.Instance.IsSubscribed);
        Assert.Equal(300, WalletManager.Instance.Gems);
        NoNewExceptions();
    }

    [Fact]
    public void ACoinsPackageIsPaidInGemsAndTheChestAndWalletShowIt()
    {
        var wallet = MenuWallet();
        // The 1.5K coins package costs 25 gems, so 30 gems leave 5, and coins go from 0 to 1500.
        WalletManager.Instance.Gems = 30;
        Assert.Equal("30", wallet.gemsLabel.text);
        Tap(wallet);
        Player.Run(1);
        Tap(Card("Coins", "1.5K"));
        Assert.Equal(5, WalletManager.Instance.Gems);
        Assert.Equal(1500, WalletManager.Instance.Coins);
        Assert.Equal(("1.5K", "5"), (wallet.coinsLabel.text, wallet.gemsLabel.text));
        var chest = Open<AlertReceiveCoins>();
        Assert.Equal(1500, chest.amount);
        Player.Run(2.5f);
        Assert.True(chest.chestOpen.gameObject.activeSelf && !chest.chestClosed.gameObject.activeSelf);
        // Unity's == on a destroyed object is true, so this waits for the chest alert to be
        // destroyed.
        Assert.True(Player.RunUntil(() => chest == null, 10), "the chest did not close");
        NoNewExceptions();
    }

    [Fact]
    public void TheInventoryShowsOwnedPowerUpsTheirTimeAndExpiryAndTheSlotsAlertAssignsThem()
    {
        var manager = PowerUpsManager.Instance;
        var actives = new[] { "always_perfect", "slow_pads", "super_special" }.Select(manager.GetActive).ToArray();
        // Use counts 1, 2 and 3. Validating them fills the left and right slots with the first
        // two, in order.
        for (int i = 0; i < 3; i++) { actives[i].UseCount = i + 1; manager.ValidatePowerUp(actives[i]); }
        Assert.Equal((actives[0], actives[1]), (manager.LeftPowerUp, manager.RightPowerUp));

        // A passive one bought with gems lasts the pricing's duration, which is also its full progress.
        WalletManager.Instance.Gems = 15;
        Tap(MenuWallet());
        Player.Run(1);
        Tap(Card("PassivePowerUps", "Freeze Special"));
        var freeze = manager.GetPassive("freeze_special");
        // 86400 seconds is 24 hours. The range allows up to two seconds to pass since the
        // purchase.
        Assert.Equal(86400, freeze.Duration);
        Assert.InRange(freeze.SecondsToExpire, 86398, 86400);
        Player.Run(1);
        var strip = Store.storeController.inventory.GetComponentsInChildren<PowerUpsInventoryItem>();
        // The first three strip items are the actives with their counts. The fourth is the
        // passive, which shows its remaining time, just under 24 hours, as "23H 59M".
        Assert.Equal(new[] { "1X", "2X", "3X" }, strip.Take(3).Select(x => x.countLabel.text));
        var item = (PowerUpsInventoryItemPassive)strip[3];
        Assert.StartsWith("23H 59M", item.countLabel.text);
        Assert.InRange(item.progress.fillAmount, 0.99f, 1f);
        // A middle power-up whose count changes is scrolled to the strip's centre.
        actives[1].UseCount = 4;
        manager.ValidatePowerUp(actives[1], true);
        Player.Run(1);
        var scroll = Store.storeController.inventory.scrollRect;
        float width = scroll.viewport.rect.width;
        // The normalized position times the scrollable width (content width minus viewport width)
        // gives the left edge of the view. Adding half the viewport gives its centre, which must
        // match the item's x within 1.
        Assert.Equal(((RectTransform)strip[1].transform).anchoredPosition.x, scroll.horizontalNormalizedPosition * (scroll.content.sizeDelta.x - width) + width / 2, 1);
        Tap(item);
        Assert.Contains(". Active for 23h 59m", Open<AlertMessage>().messageLabel.text);
        Tap(Open<AlertMessage>(), "OK");

        // Its end time passes: it expires and leaves the strip.
        freeze.ExpirationDate = System.DateTime.Now.AddSeconds(-1);
        Player.Run(1.5f);
        Assert.False(manager.OwnsPowerUp("passive_freeze_special"));
        Assert.True(item == null);

        // The slots alert: tapping a slotted power-up frees its slot, tapping another fills the free one.
        var alert = AlertManager.Instance.ShowPowerUpsManagement();
        Player.Run(1);
        // Finds the alert row for a given active power-up.
        PowerUpsInventoryItem Slot(PowerUpActive p) => alert.GetComponentsInChildren<AlertPowerUpsManagementItem>().First(x => x.PowerUp == p);
        // actives[1] holds the right slot, so tapping it frees that slot. Tapping actives[2] then
        // fills it, and the choice is saved under power_up_slot_right_id.
        Tap(Slot(actives[1]));
        Assert.Null(manager.RightPowerUp);
        Tap(Slot(actives[2]));
        Assert.Equal(actives[2], manager.RightPowerUp);
        Assert.Equal("super_special", UserPreferences.GetString("power_up_slot_right_id"));
        Tap(alert, "Done");
        Player.Run(1);
        Assert.True(alert == null);
        NoNewExceptions();
    }

    [Fact]
    public void APowerUpBoughtWithCoinsLeavesTheWalletAndJoinsTheInventory()
    {
        var wallet = MenuWallet();
        // At 300 coins, Always Perfect leaves 50 of the 350.
        WalletManager.Instance.Coins = 350;
        Tap(wallet);
        Player.Run(1);
        Tap(Card("ActivePowerUps", "Always Perfect"));
        var confirm = Open<AlertPurchaseWithCoins>();
        Assert.Equal("Buy Always Perfect for 300 coins?", confirm.descriptionLabel.text);
        Tap(confirm, "Purchase");
        Player.Run(1.5f);
        // Midway through the animation the balance lies strictly between the final 50 and the
        // starting 350.
        Assert.InRange(WalletManager.Instance.Coins, 51, 349); // the coins fly out one by one
        Assert.True(Player.RunUntil(() => confirm == null, 15), "the confirm alert did not close");
        Assert.Equal(50, WalletManager.Instance.Coins);
        Assert.Equal("50", wallet.coinsLabel.text);

        var perfect = PowerUpsManager.Instance.GetActive("always_perfect");
        Assert.Equal(1, perfect.UseCount);
        Assert.True(PowerUpsManager.Instance.OwnsPowerUp("active_always_perfect"));
        // With both slots empty, the first active bought goes into the left slot.
        Assert.Equal(perfect, PowerUpsManager.Instance.LeftPowerUp);
        Player.Run(1);
        Assert.Equal("1X", Store.storeController.inventory.GetComponentsInChildren<PowerUpsInventoryItemActive>().Single().countLabel.text);
        NoNewExceptions();
    }
}

/// <summary>The store when the pricing could not be loaded at launch.</summary>
public class StorePricingTests : GameTest, IClassFixture<ServerFixture>
{
    [Fact]
    public void PowerUpsAreNotForSaleUntilTheStoreOpensWithThePricingLoaded()
    {
        // OutOfReach runs StartApp with the server unreachable, so the first pricing request
        // fails.
        ServerFixture.OutOfReach(StartApp);
        // The wait reads the private field isUpdatingPricing by reflection. If that field is
        // renamed, GetField returns null and the wait fails.
        var updating = typeof(StoreManager).GetField("isUpdatingPricing", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Assert.True(Player.RunUntil(() => !(bool)updating.GetValue(StoreManager.Instance), 20), "the first pricing request did not end");
        Assert.Null(StoreManager.Instance.PricingData);
        var perfect = PowerUpsManager.Instance.GetActive("always_perfect");
        Assert.False(perfect.AvailableForPurchase);

        // Opening the store asks again; the cards take the prices and become buyable.
        StoreCanvas.Instance.Present(StoreCanvas.FocusContainer.None);
        Player.Tick();
        var card = Object.FindObjectOfType<StoreCanvas>().GetComponentsInChildren<StoreCard>().First(c => c.titleLabel.text == "Always Perfect");
        // While the pricing is still loading, the card cannot be tapped.
        Assert.False(card.GetComponent<AnimatedButton>().Interactable);
        Assert.True(Player.RunUntil(() => StoreManager.Instance.PricingData != null, 10), "the pricing was not loaded");
        Assert.True(card.GetComponent<AnimatedButton>().Interactable);
        Assert.Equal("300", card.priceLabel.text);
    }
}
