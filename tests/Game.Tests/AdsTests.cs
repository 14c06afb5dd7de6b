using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Banner, interstitial and rewarded ads through the MoPub stand-in, the ads test panel and the subscription interstitial, from the start.</summary>
public class AdsTests : GameTest, IClassFixture<ServerFixture>
{
    public AdsTests()
    {
        StartApp();
        Assert.True(Player.RunUntil(() => StoreManager.Instance.PricingData != null && AdsManager.Instance.IsRewardedReady && AdsManager.Instance.Config != null, 20), "ads or pricing did not load");
        Player.Run(2);
    }

    static bool? Banner => MoPubManager.StandInBannerShown.TryGetValue("banner-unit", out var shown) ? shown : null;
    static int Shown(string what) => MoPubManager.StandInCalls.Count(c => c == what);

    [Fact]
    public void TheBannerInterstitialAndRewardedFollowTheirRules()
    {
        var ads = AdsManager.Instance;
        Assert.True(Banner);
        ads.HideBanner();
        Assert.False(Banner);
        ads.ShowBanner();
        Assert.True(Banner);

        // Within minInterstitialInterval of the launch no interstitial shows: the completion runs at once.
        int done = 0;
        ads.TryToShowInterstitial(() => done++);
        Assert.Equal(1, done);
        Assert.Equal(0, Shown("show-interstitial:interstitial-unit"));
        // Past the interval it shows, and the completion runs when it is dismissed; the next one waits again.
        ads.minInterstitialInterval = 0;
        ads.TryToShowInterstitial(() => done++);
        Assert.Equal(1, done);
        Player.Run(0.5f);
        Assert.Equal(2, done);
        Assert.Equal(1, Shown("show-interstitial:interstitial-unit"));
        ads.minInterstitialInterval = 60;
        ads.TryToShowInterstitial(() => done++);
        Assert.Equal(3, done);
        Assert.Equal(1, Shown("show-interstitial:interstitial-unit"));

        // A rewarded ad calls back with its reward, and also restarts the interstitial wait.
        bool? rewarded = null;
        Assert.True(ads.ShowRewarded(r => rewarded = r));
        Player.Run(0.5f);
        Assert.True(rewarded);
        Assert.True(Player.RunUntil(() => ads.IsRewardedReady, 2), "the next rewarded ad was not loaded");

        // The owner of the remove-ads power-up sees no banner and no interstitial; it comes back when the power-up expires.
        var removeAds = PowerUpsManager.Instance.GetPassive("remove_ads");
        removeAds.SecondsToExpire = 3600;
        PowerUpsManager.Instance.ValidatePowerUp(removeAds);
        Assert.False(Banner);
        ads.ShowBanner();
        Assert.False(Banner);
        ads.minInterstitialInterval = 0;
        ads.TryToShowInterstitial(() => done++);
        Assert.Equal(4, done);
        Assert.Equal(1, Shown("show-interstitial:interstitial-unit"));
        removeAds.Expire();
        ads.ShowBanner();
        Assert.True(Banner);
        Assert.Empty(Player.Exceptions);

        // Relaunched while the power-up is owned, the banner that loads stays hidden.
        removeAds.SecondsToExpire = 3600;
        UserPreferences.Save();
        NewLaunch();
        StartApp();
        Assert.True(Player.RunUntil(() => Banner != null, 5), "the banner did not load");
        Assert.False(Banner);
    }

    [Fact]
    public void TheAdsTestPanelAndTheSubscriptionInterstitial()
    {
        var panel = new GameObject("AdsTest", typeof(RectTransform)).AddComponent<AdsTest>();
        Button Btn(string name) => Host.With(Host.Ui<Button>(panel, name), b => Host.Ui<Text>(b, "Text"));
        panel.bannerButton = Btn("Banner");
        panel.interstitialButton = Btn("Interstitial");
        panel.rewardedButton = Btn("Rewarded");
        Player.Tick();
        var label = panel.bannerButton.GetComponentInChildren<Text>();
        Assert.Equal("HIDE BANNER", label.text);
        Assert.True(panel.interstitialButton.interactable && panel.rewardedButton.interactable);
        panel.ToggleBanner();
        Player.Tick();
        Assert.Equal("SHOW BANNER", label.text);
        Assert.False(Banner);
        panel.ShowRewarded();
        panel.ShowInterstitial(); // too soon after the rewarded one
        Player.Run(0.5f);
        Assert.Equal(1, Shown("show-rewarded:rewarded-unit"));
        Assert.Equal(0, Shown("show-interstitial:interstitial-unit"));
        Assert.True(panel.rewardedButton.interactable);

        // The upsell names the month's price and leads to the subscription screen, closing when that is dismissed.
        var alert = AlertManager.Instance.ShowInterstitial();
        Player.Run(1);
        Assert.Equal("Free trial, then $0.99 per month", alert.priceAfterLabel.text);
        Assert.True(alert.infoButton.gameObject.activeSelf);
        Tap(alert, "Info");
        var subscription = SubscriptionCanvas.Instance;
        Assert.True(subscription.IsVisible && subscription.IsPresented);
        Assert.Equal("$0.99", subscription.GetComponentsInChildren<SubscriptionButton>().First(b => b.period == SubscriptionButton.SubscriptionPeriod.Year).priceLabel.text);
        Tap(subscription, "Back");
        Player.Run(1);
        Assert.True(alert == null);
        Assert.False(subscription.IsPresented);
        Assert.Empty(Player.Exceptions);

        // A manager whose scene forces ads off still hides the banner for a later scene's manager that wants none.
        Object.Destroy(AdsManager.Instance.gameObject);
        Player.Tick();
        var off = Host.Prefab("AdsManager").AddComponent<AdsManager>();
        off.forceDisableAds = true;
        off.androidConfig = new AdsConfig { BannerId = "banner-unit" };
        Object.Instantiate(off.gameObject);
        Host.Set(off, "wantsBanner", false);
        Object.Instantiate(off.gameObject);
        Player.Tick();
        Assert.False(Banner);
        Assert.Empty(Player.Exceptions);
    }

}
