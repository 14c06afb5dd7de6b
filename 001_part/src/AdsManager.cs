/*
 * Runs the MoPub Android plugin as one persistent component that loads and shows banner,
 * interstitial and rewarded ads. Awake keeps the first instance, picks the ad unit ids and starts
 * the SDK. The SDK's initialized event then runs the three setup methods, which hook plugin events
 * and request the first ads. Load, failure and close handlers keep readiness flags current,
 * request the next ad, and retry failed loads after secondsToRetry through Invoke. Show calls
 * store a completion callback that a later event fires once and clears. A subscription or the
 * "passive_remove_ads" power-up suppresses banners and interstitials.
 */
using System;
using UnityEngine;

[Serializable]
public class AdsConfig
{
    public string BannerId = string.Empty;
    public string InterstitialId = string.Empty;
    public string RewardedId = string.Empty;
}

public class AdsManager : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to run Awake. Any later instance forwards its own banner
    /// preference to it and then destroys itself.
    /// </summary>
    public static AdsManager Instance;

    [Header("Test Devices")]
    public bool usesTestDevices = true;
    public string[] AndroidTestDevices;
    public string[] IOSTestDevices;

    /// <summary>
    /// wantsBanner records the most recent banner request. ShowBanner sets it only when not
    /// blocked, HideBanner always clears it, and OnBannerLoad hides a freshly loaded banner when it
    /// is false.
    /// </summary>
    [Header("Banner ad")]
    [SerializeField]
    private bool wantsBanner = true;

    [Header("Interstitial ad")]
    public int minInterstitialInterval = 60;

    /// <summary>
    /// secondsToRetry is the Invoke delay before recreating a failed banner or re-requesting a
    /// failed interstitial or rewarded ad.
    /// </summary>
    [Header("General config")]
    public float secondsToRetry = 10f;

    [Header("Android Config")]
    public AdsConfig androidConfig;

    [Header("iOS Config")]
    public AdsConfig iosConfig;

    private AdsConfig _config;

    [SerializeField]
    private int customInterstitialEach = 5;

    /// <summary>
    /// Both are invoked and then nulled by the event handlers, so each callback runs at most once.
    /// A newer show call overwrites a callback that has not fired yet.
    /// </summary>
    private Action _interstitialCompletion;
    private Action<bool> _rewardedCompletion;
    private bool showingInterstitial = false;
    private bool showingRewarded = false;

    /// <summary>
    /// The interstitial interval is measured from this time. It is reset in Awake and whenever an
    /// interstitial or rewarded ad is shown.
    /// </summary>
    private DateTime lastInterstitialDate;

    public bool WantsBanner => wantsBanner;
    public AdsConfig Config => _config;
    public bool IsShowingInterstitial => showingInterstitial;

    private bool _isBannerLoaded = false;
    private bool _interstitialReady;

    /// <summary>
    /// False when no PowerUpsManager exists, so ads stay enabled until one does.
    /// </summary>
    public bool IsTemporarillyDisabled => PowerUpsManager.Instance != null && PowerUpsManager.Instance.OwnsPowerUp("passive_remove_ads");

    public bool CanShowBanner => !IsTemporarillyDisabled;

    /// <summary>
    /// For example, an inspector value of 5 is returned as 2 whenever SuperTiles.IsDebug is true.
    /// </summary>
    public int CustomInterstitialEach => SuperTiles.IsDebug ? 2 : customInterstitialEach;

    /// <summary>
    /// A subscription or the power-up reports not ready even when an ad is loaded, which also makes
    /// ShowInterstitial refuse.
    /// </summary>
    public bool IsInterstitialReady
    {
        get
        {
            if (InAppPurchaseManager.Instance.IsSubscribed || IsTemporarillyDisabled)
                return false;

            return _interstitialReady;
        }
    }

    /// <summary>
    /// Asks the plugin directly rather than a local flag. ShowRewarded applies forceDisableAds on
    /// top of this.
    /// </summary>
    public bool IsRewardedReady => MoPubAndroid.HasRewardedVideo(Config.RewardedId);
    
    /// <summary>
    /// When set, Awake returns before starting the SDK, so no ads are set up, and ShowBanner and
    /// ShowRewarded return early.
    /// </summary>
    public bool forceDisableAds = false;

    public Action onBannerShow;
    public Action onBannerHide;

    /// <summary>
    /// A duplicate applies its own wantsBanner value to the existing singleton and destroys itself
    /// before touching the SDK.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            if (wantsBanner)
                Instance.ShowBanner();
            else
                Instance.HideBanner();

            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Starting the timer here means no interval-checked interstitial can appear in the first
        // minInterstitialInterval seconds.
        ResetInterstitialTime();

        // The Android ids are used on every platform. All later plugin calls read ids from here.
        _config = androidConfig;

        if (forceDisableAds)
            return;

        MoPubAndroid.InitializeSdk(new MoPubBase.SdkConfiguration
        {
            AdUnitId = _config.BannerId,
            LogLevel = Debug.isDebugBuild ? MoPubBase.LogLevel.Debug : MoPubBase.LogLevel.None
        });

        // At a minimum, you should listen for the SDK's successful initialization event
        MoPubManager.OnSdkInitializedEvent += OnSdkInitialized;
    }
    
    /// <summary>
    /// Reads InAppPurchaseManager.Instance without a null check, so that manager must exist by this
    /// point.
    /// </summary>
    private void Start()
    {
        InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;
    }

    /// <summary>
    /// This handler only hides. Losing a subscription does not bring the banner back until
    /// ShowBanner is called.
    /// </summary>
    void OnSubscriptionUpdate(bool subscribed)
    {
        if (subscribed)
            HideBanner();
    }

    private void OnSdkInitialized(string adUnitId)
    {
        Debug.Log("AD: SDK Initialized.");
        SetupBanner();
        SetupInterstitial();
        SetupRewarded();
    }

    /// <summary>
    /// When blocked, this returns without changing wantsBanner or raising onBannerShow.
    /// </summary>
    public void ShowBanner()
    {
        if (forceDisableAds || IsTemporarillyDisabled || InAppPurchaseManager.Instance.IsSubscribed)
            return;

        wantsBanner = true;

        CancelInvoke("ShowBanner");
        CancelInvoke("HideBanner");

        Debug.Log("AD: Show banner.");

        MoPubAndroid.ShowBanner(Config.BannerId, true);

        if (onBannerShow != null)
        {
            onBannerShow();
        }
    }

    /// <summary>
    /// Unlike ShowBanner, this has no guard. It always clears wantsBanner, hides through the plugin
    /// and raises onBannerHide.
    /// </summary>
    public void HideBanner()
    {
        wantsBanner = false;

        CancelInvoke("ShowBanner");
        CancelInvoke("HideBanner");

        Debug.Log("AD: Hide banner.");

        MoPubAndroid.ShowBanner(Config.BannerId, false);

        if (onBannerHide != null)
        {
            onBannerHide();
        }
    }

    /// <summary>
    /// Completion runs at once when nothing is shown, otherwise on dismissal, so callers can
    /// continue their flow from it either way.
    /// </summary>
    public void TryToShowInterstitial(Action completion = null)
    {
        // if no ads available, just call completion;
        if (!ShowInterstitial(completion, true))
        {
            if (completion != null)
                completion();
        }
    }

    /// <summary>
    /// Returns true only when the plugin is asked to show. Passing false for validateInterval skips
    /// the timer but not the readiness checks.
    /// </summary>
    public bool ShowInterstitial(Action completion = null, bool validateInterval = true)
    {
        if (validateInterval)
        {
            if ((DateTime.Now - lastInterstitialDate).TotalSeconds < minInterstitialInterval)
            {
                return false;
            }
        }
        
        if (!IsInterstitialReady)
        {
            return false;
        }

        Debug.Log("AD: Show interstitial.");

        showingInterstitial = true;
        // Cleared now so a second call before the next load event returns false.
        _interstitialReady = false;
        _interstitialCompletion = completion;

        ResetInterstitialTime();

        Analytics.ShowInterstitial();
        MoPubAndroid.ShowInterstitialAd(_config.InterstitialId);

        return true;
    }

    public void ResetInterstitialTime()
    {
        lastInterstitialDate = DateTime.Now;
    }

    /// <summary>
    /// Unlike interstitials, this checks neither subscription nor power-up.
    /// </summary>
    public bool ShowRewarded(Action<bool> completion = null)
    {
        if (forceDisableAds)
        {
            return false;
        }
        
        if (!IsRewardedReady)
        {
            return false;
        }
        
        // Resetting here keeps an interval-checked interstitial from directly following a rewarded
        // ad.
        ResetInterstitialTime();

        showingRewarded = true;
        _rewardedCompletion = completion;

        Analytics.ShowRewarded();

        Debug.Log("AD: Show rewarded.");

        MoPubAndroid.ShowRewardedVideo(_config.RewardedId);

        return true;
    }

    /// <summary>
    /// Each call adds handlers to the static MoPubManager events, so one call per SDK
    /// initialization is expected.
    /// </summary>
    private void SetupBanner()
    {
        MoPubAndroid.LoadBannerPluginsForAdUnits(new string[] { Config.BannerId });
        MoPubManager.OnAdLoadedEvent += OnBannerLoad;
        MoPubManager.OnAdFailedEvent += OnBannerFailed;
        CreateBanner();
    }

    private void CreateBanner()
    {
        MoPubAndroid.CreateBanner(_config.BannerId, MoPubBase.AdPosition.BottomCenter);
    }

    /// <summary>
    /// Shows the banner and raises onBannerShow first, then hides it if it is unwanted or blocked,
    /// so listeners can see a show followed at once by a hide.
    /// </summary>
    private void OnBannerLoad(string id, float height)
    {
        Debug.Log("AD: Banner loaded.");
        _isBannerLoaded = true;

        MoPubAndroid.ShowBanner(Config.BannerId, true);

        if (onBannerShow != null)
        {
            onBannerShow();
        }

        if (!wantsBanner || IsTemporarillyDisabled || InAppPurchaseManager.Instance.IsSubscribed)
        {
            HideBanner();
        }
    }

    private void OnBannerFailed(string id, string error)
    {
        Debug.Log("AD: Banner failed: " + error);
        _isBannerLoaded = false;
        // CreateBanner is invoked by name, so renaming it breaks the retry.
        Invoke("CreateBanner", secondsToRetry);
    }

    private void SetupInterstitial()
    {
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(new string[] { Config.InterstitialId });
        MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoad;
        MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailed;
        MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismiss;

        PrepareInterstitial();
    }

    /// <summary>
    /// The showing flag is cleared before the callback, so the completion sees
    /// IsShowingInterstitial as false. The next ad is then requested.
    /// </summary>
    private void OnInterstitialDismiss(string id)
    {
        Debug.Log("AD: Interstitial dismiss.");

        showingInterstitial = false;

        if (_interstitialCompletion != null) {
            _interstitialCompletion();
            _interstitialCompletion = null;
        }
        
        PrepareInterstitial();
    }

    private void OnInterstitialLoad(string id)
    {
        Debug.Log("AD: Interstitial loaded.");
        _interstitialReady = true;
    }

    private void OnInterstitialFailed(string id, string error)
    {
        Debug.Log("AD: Interstitial failed: " + error);
        _interstitialReady = false;
        Invoke("PrepareInterstitial", secondsToRetry);
    }

    private void PrepareInterstitial()
    {
        Debug.Log("AD: Prepare interstitial.");
        MoPubAndroid.RequestInterstitialAd(Config.InterstitialId);
    }

    private void PrepareRewarded()
    {
        Debug.Log("AD: Prepare rewarded.");
        MoPubAndroid.RequestRewardedVideo(Config.RewardedId);
    }

    private void SetupRewarded()
    {
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(new string[] { Config.RewardedId });
        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedLoad;
        MoPubManager.OnRewardedVideoFailedEvent += OnRewardedFailed;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedFailedToPlay;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedReceiveReward;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedClosed;

        PrepareRewarded();
    }

    /// <summary>
    /// If the reward event ran first, it has already cleared the callback, so a close after a
    /// reward does not also report false.
    /// </summary>
    private void OnRewardedClosed(string id)
    {
        showingRewarded = false;

        if (_rewardedCompletion != null) {
            _rewardedCompletion(false);
            _rewardedCompletion = null;
        }

        PrepareRewarded();
    }

    private void OnRewardedLoad(string id)
    {
        Debug.Log("AD: Rewarded loaded.");
    }

    private void OnRewardedFailed(string id, string error)
    {
        Debug.Log("AD: Rewarded failed: " + error);
        Invoke("PrepareRewarded", secondsToRetry);
    }

    /// <summary>
    /// Unlike a load failure, a failure to play re-requests immediately.
    /// </summary>
    private void OnRewardedFailedToPlay(string id, string error)
    {
        Debug.Log("AD: Rewarded failed to play: " + error);
        PrepareRewarded();
    }

    private void OnRewardedReceiveReward(string id, string price, float amount)
    {
        Debug.Log("AD: Rewarded receive reward.");

        if (_rewardedCompletion != null) {
            _rewardedCompletion(true);
            _rewardedCompletion = null;
        }

        PrepareRewarded();
    }

    /// <summary>
    /// Duplicates destroyed in Awake also run this. Removing a handler that was never added has no
    /// effect.
    /// </summary>
    void OnDestroy()
    {
        if (InAppPurchaseManager.Instance != null)
        {
            InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;
        }
    }
}
