// Stand-in for the MoPub Unity SDK (ads "load" on request and "show" by raising the SDK events on the next player-loop tick).
using System;
using System.Collections.Generic;
using Player = UnityEngine.StandIn.Player;

public class MoPubBase
{
    public enum LogLevel { Debug, None }
    public enum AdPosition { BottomCenter }

    public class SdkConfiguration
    {
        public string AdUnitId;
        public LogLevel LogLevel;
    }
}

public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;

    public static readonly List<string> StandInCalls = new List<string>();
    internal static readonly HashSet<string> ready = new HashSet<string>();
    public static readonly Dictionary<string, bool> StandInBannerShown = new Dictionary<string, bool>();

    static MoPubManager()
    {
        Player.Resetting += () =>
        {
            StandInCalls.Clear(); ready.Clear(); StandInBannerShown.Clear();
            OnSdkInitializedEvent = null; OnAdLoadedEvent = null; OnAdFailedEvent = null;
            OnInterstitialLoadedEvent = null; OnInterstitialFailedEvent = null; OnInterstitialDismissedEvent = null;
            OnRewardedVideoLoadedEvent = null; OnRewardedVideoFailedEvent = null; OnRewardedVideoFailedToPlayEvent = null;
            OnRewardedVideoReceivedRewardEvent = null; OnRewardedVideoClosedEvent = null;
        };
    }

    /// <summary>
    /// Each load request is answered with success on the next tick, so the failure events for
    /// banners, interstitials and rewarded videos are never raised here, unlike the SDK, where a
    /// request can fail to fill.
    /// </summary>
    internal static void Call(string what, string id, Action next)
    {
        StandInCalls.Add(what + ":" + id);
        if (next != null) Player.RunOnMainThread(next);
    }

    internal static void Initialized(string id) => OnSdkInitializedEvent?.Invoke(id);
    /// <summary>
    /// Every banner reports a fixed height of 50 here, where the SDK reports the loaded ad's own
    /// height.
    /// </summary>
    internal static void BannerLoaded(string id) => OnAdLoadedEvent?.Invoke(id, 50f);

    internal static void InterstitialLoaded(string id)
    {
        ready.Add("i:" + id);
        OnInterstitialLoadedEvent?.Invoke(id);
    }

    internal static void InterstitialShown(string id) => OnInterstitialDismissedEvent?.Invoke(id);

    internal static void RewardedLoaded(string id)
    {
        ready.Add("r:" + id);
        OnRewardedVideoLoadedEvent?.Invoke(id);
    }

    internal static void RewardedShown(string id)
    {
        // Each shown video grants a fixed amount of 1, where the SDK passes the reward configured
        // for the ad unit.
        OnRewardedVideoReceivedRewardEvent?.Invoke(id, "", 1f);
        OnRewardedVideoClosedEvent?.Invoke(id);
    }

    internal static void RewardedNotReady(string id) => OnRewardedVideoFailedToPlayEvent?.Invoke(id, "no ad loaded");
}

public static class MoPubAndroid
{
    public static void InitializeSdk(MoPubBase.SdkConfiguration sdkConfiguration) =>
        MoPubManager.Call("init", sdkConfiguration.AdUnitId, () => MoPubManager.Initialized(sdkConfiguration.AdUnitId));

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) => MoPubManager.Call("banner-plugins", string.Join(",", adUnitIds), null);
    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) => MoPubManager.Call("interstitial-plugins", string.Join(",", adUnitIds), null);
    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) => MoPubManager.Call("rewarded-plugins", string.Join(",", adUnitIds), null);

    public static void CreateBanner(string adUnitId, MoPubBase.AdPosition position) => MoPubManager.Call("banner", adUnitId, () => MoPubManager.BannerLoaded(adUnitId));

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        MoPubManager.Call(shouldShow ? "show-banner" : "hide-banner", adUnitId, null);
        MoPubManager.StandInBannerShown[adUnitId] = shouldShow;
    }

    public static void RequestInterstitialAd(string adUnitId) => MoPubManager.Call("request-interstitial", adUnitId, () => MoPubManager.InterstitialLoaded(adUnitId));

    public static void ShowInterstitialAd(string adUnitId) =>
        MoPubManager.Call("show-interstitial", adUnitId, MoPubManager.ready.Remove("i:" + adUnitId) ? () => MoPubManager.InterstitialShown(adUnitId) : null);

    public static void RequestRewardedVideo(string adUnitId) => MoPubManager.Call("request-rewarded", adUnitId, () => MoPubManager.RewardedLoaded(adUnitId));

    public static bool HasRewardedVideo(string adUnitId) => MoPubManager.ready.Contains("r:" + adUnitId);

    public static void ShowRewardedVideo(string adUnitId) =>
        MoPubManager.Call("show-rewarded", adUnitId, MoPubManager.ready.Remove("r:" + adUnitId) ? () => MoPubManager.RewardedShown(adUnitId) : () => MoPubManager.RewardedNotReady(adUnitId));
}
