// The host's part for the store, purchases, power-ups and ads: their managers, canvases and alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Section = StoreSectionInstantiator.SectionType;

public static partial class Host
{
    /// <summary>The platform store's product ids of the subscriptions and the gems packages.</summary>
    public static readonly string[] SubscriptionIds = { "subscription_week", "subscription_month", "subscription_year" };

    /// <summary>
    /// The sprite is created on first use and shared by every store item, power-up sprite and price
    /// icon built here.
    /// </summary>
    static Sprite storeSprite;
    static Sprite StoreSprite => storeSprite ??= Blank();

    /// <summary>
    /// This is an iterator: each manager prefab is built and configured just before it is yielded,
    /// in the order power-ups, store, purchases, ads.
    /// </summary>
    static IEnumerable<GameObject> StoreManagers()
    {
        // The power-ups are children of the manager's prefab; their Id joined to the type gives the pricing key.
        var powerUps = Prefab("PowerUpsManager");
        var manager = powerUps.AddComponent<PowerUpsManager>();
        // Each Item call is given the manager's prefab and an id, and that id becomes the
        // power-up's Id.
        Set(manager, "activePowerUps", new PowerUpActive[] { Item<PowerUpAlwaysPerfect>(powerUps, "always_perfect"),
            Item<PowerUpSlowPads>(powerUps, "slow_pads"), Item<PowerUpSuperSpecial>(powerUps, "super_special") });
        Set(manager, "passivePowerUps", new PowerUpPassive[] { Item<PowerUpRemoveAds>(powerUps, "remove_ads"),
            Item<PowerUpFreezeSpecial>(powerUps, "freeze_special"), Item<PowerUpSpecialFasterRecharge>(powerUps, "special_faster_recharge") });
        // Only active power-ups get the enabled background and management sprites. This reads them
        // back through ActivePowerUps, so it must come after the Set above.
        foreach (var a in manager.ActivePowerUps) a.enabledBackgroundSprite = a.managementSprite = StoreSprite;
        yield return powerUps;

        // Coins packages are priced in gems by the server; gems packages are sold by the platform store.
        var store = Prefab("StoreManager");
        // The coins packages small, medium and large are each marked as priced in gems.
        Set(store.AddComponent<StoreManager>(), "coinsPackages", new[] { "small", "medium", "large" }.Select(id => With(Item<CoinsPackage>(store, id), c => c.price.type = StorePriceType.Gems)).ToArray());
        // The gems packages are named 100, 300 and 1000 and use one purchase id for both
        // platforms. For example, the 300 package gets gems 300 and purchase id gems_300.
        Set(store.GetComponent<StoreManager>(), "gemsPackages", new[] { 100, 300, 1000 }.Select(gems => With(Item<GemsPackage>(store, gems.ToString()),
            g => { g.gems = gems; g.androidPurchaseId = g.iOSPurchaseId = "gems_" + gems; g.price.type = StorePriceType.RealMoney; })).ToArray());
        yield return store;

        var purchases = Prefab("InAppPurchaseManager");
        var iap = purchases.AddComponent<InAppPurchaseManager>();
        // Zip pairs week, month and year with SubscriptionIds by position. So weekSubscriptionId
        // gets subscription_week and yearSubscriptionId gets subscription_year, and reordering
        // either array would mismatch them.
        foreach (var (field, id) in new[] { "week", "month", "year" }.Zip(SubscriptionIds)) Set(iap, field + "SubscriptionId", id);
        yield return purchases;

        var ads = Prefab("AdsManager").AddComponent<AdsManager>();
        // Only the Android ad config is set.
        ads.androidConfig = new AdsConfig { BannerId = "banner-unit", InterstitialId = "interstitial-unit", RewardedId = "rewarded-unit" };
        yield return ads.gameObject;
    }

    /// <summary>
    /// Every store item gets its id as Id and the shared store sprite. Power-ups also get that
    /// sprite as their inventory sprite.
    /// </summary>
    static T Item<T>(GameObject holder, string id) where T : StoreItem => With(Ui<T>(holder.transform, id), i =>
    {
        i.Id = id;
        i.storeSprite = StoreSprite;
        if (i is PowerUp p) p.inventorySprite = StoreSprite;
    });

    static IEnumerable<(string id, GameObject prefab)> StoreCanvases()
    {
        yield return ("store", StoreCanvasPrefab());
        yield return ("subscription", SubscriptionCanvasPrefab());
    }

    /// <summary>The store: a vertical scroll of the subscription, power-up, gems and coins sections, the
    /// owned power-ups strip over it and the wallet pill.</summary>
    static GameObject StoreCanvasPrefab()
    {
        var canvas = Screen<StoreCanvas>("StoreCanvas");
        // The scaler's reference is 750 by 1600, the same 750 width that each section container
        // below uses.
        canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(750, 1600);
        canvas.background = Ui<Image>(canvas, "Background");
        Back(canvas);
        var store = canvas.storeController = Stretch(Ui<StoreController>(canvas, "Store"));
        store.backgroundTopImage = Ui<Image>(store, "BackgroundTop");
        store.backgroundBottomImage = Ui<Image>(store, "BackgroundBottom");
        var scroll = store.scrollRect = Stretch(Ui<ScrollRect>(store, "Scroll"));
        scroll.horizontal = false;
        scroll.viewport = Stretch(Ui<RectTransform>(scroll, "Viewport"));
        // The content is anchored and pivoted at its top centre, so the containers' negative y
        // positions count down from its top edge.
        scroll.content = With(Ui<RectTransform>(scroll.viewport, "Content"), c => { c.anchorMin = c.anchorMax = c.pivot = new Vector2(0.5f, 1); });

        // y is the running offset of the next container's top edge. Each Container call places its
        // container at -y and then adds its height.
        float y = 0;
        GameObject Container(string name, float height, Section? type = null)
        {
            var rt = With(Ui<RectTransform>(scroll.content, name), r => { r.anchorMin = r.anchorMax = r.pivot = new Vector2(0.5f, 1); r.sizeDelta = new Vector2(750, height); r.anchoredPosition = new Vector2(0, -y); });
            // For example, Signature (805) sits at 0, PassivePowerUps at -805, ActivePowerUps at
            // -1505, Gems at -2205, Coins at -3070 and Finish at -3935, which leaves y at 4085.
            y += height;
            // Only containers given a section type get a StoreSectionInstantiator, with a card
            // prefab, a Cards container and price icons for coins and gems.
            if (type != null) With(rt.gameObject.AddComponent<StoreSectionInstantiator>(), s =>
            {
                s.sectionType = type.Value;
                s.cardPrefab = StoreCardPrefab();
                s.cardsContainer = Ui<RectTransform>(s, "Cards");
                s.priceIcons = new[] { StorePriceType.Coins, StorePriceType.Gems }.Select(t => new StorePriceIcon { type = t, icon = StoreSprite }).ToArray();
            });
            return rt.gameObject;
        }
        // The order of these calls sets the vertical order of the sections, since y only grows.
        store.signatureContainer = Container("Signature", 805);
        store.subscriptionPriceText = Label(store.signatureContainer.transform, "Price", "app_subscription_interstitial_free_after");
        // Subscribe calls the store controller's method under the exact name
        // RequestMontlySubscription.
        Button(store.signatureContainer.transform, "Subscribe", store, "RequestMontlySubscription");
        Container("PassivePowerUps", 700, Section.PassivePowerUps);
        Container("ActivePowerUps", 700, Section.ActivePowerUps);
        store.gemsContainer = Container("Gems", 865, Section.GemsPackages);
        store.coinsContainer = Container("Coins", 865, Section.CoinsPackages);
        store.finishContainer = Container("Finish", 150);

        store.inventory = OwnedPowerUps(store);
        // The store's own wallet has showStoreOnClick turned off.
        With(Wallet(store), w => w.showStoreOnClick = false);
        return canvas.gameObject;
    }

    static T Stretch<T>(T c) where T : Component
    {
        // The cast throws InvalidCastException if the component's transform is not a
        // RectTransform.
        var rt = (RectTransform)c.transform;
        // Anchors at the parent's corners with a zero sizeDelta make the rect exactly the parent's
        // size. anchoredPosition is left as it was.
        rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero;
        return c;
    }

    static GameObject StoreCardPrefab() => Once("StoreCard", () =>
    {
        var card = Prefab("StoreCard", typeof(RectTransform), typeof(AnimatedButton), typeof(StoreCard)).GetComponent<StoreCard>();
        card.image = Ui<Image>(card, "Image");
        card.titleLabel = Ui<TextMeshProUGUI>(card, "Title");
        card.priceLabel = Ui<TextMeshProUGUI>(card, "Price");
        card.priceIcon = Ui<Image>(card, "PriceIcon");
        return card.gameObject;
    });

    /// <summary>A wallet pill (coins, separator, gems) that opens the store when tapped.</summary>
    public static WalletController Wallet(Component parent)
    {
        var wallet = Ui<AnimatedButton>(parent, "Wallet").gameObject.AddComponent<WalletController>();
        // Each assignment inside a call stores the container before its Label child is fetched.
        wallet.coinsLabel = Ui<TextMeshProUGUI>((wallet.coinsContainer = Go(wallet, "Coins")).transform, "Label");
        wallet.gemsLabel = Ui<TextMeshProUGUI>((wallet.gemsContainer = Go(wallet, "Gems")).transform, "Label");
        wallet.separatorContainer = Go(wallet, "Separator");
        return wallet;
    }

    /// <summary>A horizontal strip of owned power-ups that sizes itself to its items.</summary>
    static T Inventory<T>(Component parent, string name, PowerUpsInventoryItem activePrefab) where T : PowerUpsInventory
    {
        var inventory = Ui<T>(parent, name);
        // Both item events start as new, empty events.
        inventory.onCreateItem = new PowerUpsInventory.InventoryItemEvent();
        inventory.onEnfatizeItem = new PowerUpsInventory.InventoryItemEvent();
        inventory.activePrefab = activePrefab.gameObject;
        var scroll = inventory.scrollRect = Ui<ScrollRect>(inventory, "Scroll");
        scroll.gameObject.AddComponent<ScrollRectResizeable>();
        scroll.viewport = Ui<RectTransform>(scroll, "Viewport");
        scroll.content = Ui<RectTransform>(scroll.viewport, "Content");
        return inventory;
    }

    /// <summary>The owned power-ups strip of the store and the prepare-for-level sheet: counts of the active ones, time left of the passive ones.</summary>
    static PowerUpsInventory OwnedPowerUps(Component parent)
    {
        // The active item prefab comes back as a GameObject and its PowerUpsInventoryItemActive is
        // looked up, only for Inventory to take its gameObject again.
        var inventory = Inventory<PowerUpsInventory>(parent, "Inventory", Once("InventoryActive", () => InventoryItem<PowerUpsInventoryItemActive>("InventoryActive").gameObject).GetComponent<PowerUpsInventoryItemActive>());
        // Only the passive item prefab gets a Progress image.
        inventory.passivePrefab = Once("InventoryPassive", () => With(InventoryItem<PowerUpsInventoryItemPassive>("InventoryPassive"), p => p.progress = Ui<Image>(p, "Progress")).gameObject);
        return inventory;
    }

    static T InventoryItem<T>(string name) where T : PowerUpsInventoryItem
    {
        var item = Prefab(name, typeof(RectTransform), typeof(AnimatedButton), typeof(T)).GetComponent<T>();
        // Each item prefab gets its own empty click event.
        item.onClick = new PowerUpsInventoryItem.ItemEvent();
        item.image = Ui<Image>(item, "Image");
        item.countLabel = Ui<TextMeshProUGUI>(item, "Count");
        return item;
    }

    /// <summary>The subscription screen: the demo with its pulsing items, the plans and the back button.</summary>
    static GameObject SubscriptionCanvasPrefab()
    {
        var canvas = Screen<SubscriptionCanvas>("SubscriptionCanvas");
        canvas.background = Ui<Image>(canvas, "Background");
        canvas.demoContainer = Ui<RectTransform>(canvas, "Demo");
        canvas.pricingContainer = Ui<RectTransform>(canvas, "Pricing");
        canvas.animationsController = With(Ui<SubscriptionAnimationsController>(canvas.demoContainer, "Animations"),
            a => a.items = Enumerable.Range(0, 3).Select(i => Ui<RectTransform>(a, "Item" + i)).ToArray());
        // There is one SubscriptionButton per value of SubscriptionPeriod, named by the value's
        // ToString. Each holds its period and has a Buy button that calls RequestPurchase on that
        // button.
        foreach (var period in Enum.GetValues<SubscriptionButton.SubscriptionPeriod>())
            With(Ui<SubscriptionButton>(canvas.pricingContainer, period.ToString()), b =>
            { b.period = period; b.priceLabel = Ui<TextMeshProUGUI>(b, "Price"); Button(b, "Buy", b, "RequestPurchase"); });
        Back(canvas);
        return canvas.gameObject;
    }

    static void StoreAlerts(AlertManager alerts)
    {
        var manage = AlertPrefab<AlertPowerUpsManagement>("AlertPowerUpsManagement", "Done");
        // The management strip uses ManagementItem as its active prefab and hides passives.
        var slots = With(Inventory<PowerUpsManagementInventory>(manage.window, "Slots", InventoryItem<AlertPowerUpsManagementItem>("ManagementItem")), s => s.showPassives = false);
        // Both slots are children of the strip's scroll content.
        slots.leftSlot = Ui<CanvasGroup>(slots.scrollRect.content, "LeftSlot");
        slots.rightSlot = Ui<CanvasGroup>(slots.scrollRect.content, "RightSlot");
        Set(alerts, "managePowerUpsPrefab", manage.gameObject);

        var interstitial = AlertPrefab<AlertInterstitial>("AlertInterstitial", "Close"); // it slides its content, not a window
        // The order matters here. The window built by AlertPrefab, with its Close button, becomes
        // ContentTransform before window is cleared, and the labels and buttons below go under it.
        interstitial.ContentTransform = interstitial.window;
        interstitial.window = null;
        interstitial.priceAfterLabel = Ui<TextMeshProUGUI>(interstitial.ContentTransform, "PriceAfter");
        interstitial.purchaseButton = (RectTransform)Button(interstitial.ContentTransform, "Purchase", interstitial, "ExecutePurchase").transform;
        interstitial.infoButton = (RectTransform)Button(interstitial.ContentTransform, "Info", interstitial, "ShowSubscriptionCanvas").transform;
        Set(alerts, "interstitialPrefab", interstitial.gameObject);

        // The coins and gems reward alerts share the same chest layout.
        Set(alerts, "receiveCoinsPrefab", Chest(AlertPrefab<AlertReceiveCoins>("AlertReceiveCoins")));
        Set(alerts, "receiveGemsPrefab", Chest(AlertPrefab<AlertReceiveGems>("AlertReceiveGems")));
        // Cancel and Store follow AlertPrefab's rule: Cancel closes the alert and Store succeeds.
        Set(alerts, "notEnoughCoinsPrefab", NotEnough(AlertPrefab<AlertNotEnoughCoins>("AlertNotEnoughCoins", "Cancel", "Store"), "app_alert_not_enough_coins_title", "app_alert_not_enough_coins_message"));
        // With null keys no TranslateText is added, so this alert keeps the fixed texts that
        // NotEnough sets.
        Set(alerts, "notEnoughGemsPrefab", NotEnough(AlertPrefab<AlertNotEnoughGems>("AlertNotEnoughGems", "Cancel", "Store"), null, null));
    }

    static GameObject Chest(AlertReceiveRewards alert)
    {
        alert.particles = Ui<ParticleSystem>(alert.window, "Particles");
        // A ParticleSystemRenderer is added explicitly to the particles' object.
        alert.particles.gameObject.AddComponent<ParticleSystemRenderer>();
        alert.chest = Ui<RectTransform>(alert.window, "Chest");
        // Base is created as a Canvas, and it is that object's RectTransform that gets stored.
        alert.chestBase = Ui<Canvas>(alert.chest, "Base").GetComponent<RectTransform>();
        alert.chestOpen = Ui<RectTransform>(alert.chest, "Open");
        alert.chestClosed = Ui<RectTransform>(alert.chest, "Closed");
        alert.skipButton = (RectTransform)Button(alert.window, "Skip", alert, "Skip").transform;
        return alert.gameObject;
    }

    // The title and message come with the prefab (translated there); the data only names the buttons.
    static GameObject NotEnough(AlertCancelable alert, string titleKey, string messageKey)
    {
        Titled(alert, "Not enough gems", "Get more gems in the store.");
        // Only titleKey is tested. When it is set, messageKey is used as well, so the two keys
        // must be given together.
        if (titleKey != null)
        {
            alert.titleLabel.gameObject.AddComponent<TranslateText>().TranslationKey = titleKey;
            alert.messageLabel.gameObject.AddComponent<TranslateText>().TranslationKey = messageKey;
        }
        return alert.gameObject;
    }
}
