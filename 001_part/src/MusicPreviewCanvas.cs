using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The opened kit (MainManager.CurrentKit): its details, a preview of its back and front music
/// layers, and the way on to PrepareForLevelCanvas. The kit's lock holds here, as its card shows
/// it: a subscriber plays any kit; otherwise a premium kit needs the subscription and a locked kit
/// is bought with coins first. Built on first use.
/// </summary>
public class MusicPreviewCanvas : CanvasToggler
{
    static MusicPreviewCanvas _instance;

    public static MusicPreviewCanvas Instance
    {
        get
        {
            if (_instance == null)
            {
                SceneNavigationManager.Instance.CreateCanvas("music_preview");
            }
            return _instance;
        }
    }

    [Header("Kit")]
    public Image colorBackground;
    public TextMeshProUGUI nameLabel;
    public TextMeshProUGUI artistLabel;
    public TextMeshProUGUI songLabel;
    public TextMeshProUGUI scoreLabel;
    public TextMeshProUGUI priceLabel;
    public StarsProgress starsProgress;
    public GameObject lockedContainer;
    public GameObject premiumContainer;
    public GameObject priceContainer;

    [Header("Music")]
    public MusicPreviewSlider musicSlider;
    public AudioClipPreview clipPreview;

    protected override void Awake()
    {
        base.Awake();
        _instance = this;

        InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;
    }

    void OnSubscriptionUpdate(bool subscribed)
    {
        if (IsVisible)
            UpdateContent();
    }

    protected override void WillShow()
    {
        base.WillShow();
        UpdateContent();

        StopCoroutine("LoadMusic");
        StartCoroutine("LoadMusic");
    }

    protected override void WillHide()
    {
        base.WillHide();
        StopCoroutine("LoadMusic");
        StopMusic();
    }

    void UpdateContent()
    {
        var kit = MainManager.Instance.CurrentKit;

        colorBackground.color = kit.ColorBackground;
        nameLabel.text = kit.Name.ToUpper();
        artistLabel.text = kit.AuthorName;
        songLabel.text = kit.MusicTitle;
        scoreLabel.text = kit.HighestScore.ToScoreString();
        priceLabel.text = kit.Price.ToCoinsString();
        starsProgress.StarCount = kit.Stars;

        // Same badges as KitCard: none for subscribers, premium before price.
        bool subscribed = InAppPurchaseManager.Instance.IsSubscribed;
        lockedContainer.SetActive(!subscribed && (kit.IsPremium || kit.IsLocked));
        premiumContainer.SetActive(!subscribed && kit.IsPremium);
        priceContainer.SetActive(!subscribed && !kit.IsPremium && kit.IsLocked);
    }

    /// <summary>
    /// Runs by name so a hide or a new show stops it. The back layer loads first, then the front.
    /// </summary>
    IEnumerator LoadMusic()
    {
        // A canvas built this frame has not run the widgets' Start, which creates their sources.
        yield return null;

        var kit = MainManager.Instance.CurrentKit;

        if (musicSlider != null)
        {
            musicSlider.Stop();
            musicSlider.IsInteractable = false;
            musicSlider.SetBackClip(null);
            musicSlider.SetFrontClip(null);
        }

        if (clipPreview != null)
        {
            clipPreview.backSource.clip = null;
            clipPreview.frontSource.clip = null;
        }

        yield return kit.LoadMusicAsync(Kit.MusicLayer.Back, clip => SetClip(Kit.MusicLayer.Back, clip));
        yield return kit.LoadMusicAsync(Kit.MusicLayer.Front, clip => SetClip(Kit.MusicLayer.Front, clip));
    }

    void SetClip(Kit.MusicLayer layer, AudioClip clip)
    {
        if (musicSlider != null)
        {
            if (layer == Kit.MusicLayer.Back)
                musicSlider.SetBackClip(clip);
            else
                musicSlider.SetFrontClip(clip);
        }

        if (clipPreview != null)
        {
            var source = layer == Kit.MusicLayer.Back ? clipPreview.backSource : clipPreview.frontSource;
            source.clip = clip;

            // The waveform averages both layers.
            if (clipPreview.backSource.clip != null && clipPreview.frontSource.clip != null)
                clipPreview.SetNeedsTextureUpdate();
        }
    }

    void StopMusic()
    {
        if (musicSlider != null)
            musicSlider.Stop();

        if (clipPreview != null && clipPreview.frontSource.isPlaying)
            clipPreview.Stop();
    }

    public void Play()
    {
        MainManager.Instance.isMultiplayer = false;
        TryToPlay();
    }

    /// <summary>
    /// A match against two opponents for the kit's bid, paid when the match is found.
    /// </summary>
    public void PlayMultiplayer()
    {
        MainManager.Instance.isMultiplayer = true;
        TryToPlay();
    }

    void TryToPlay()
    {
        var kit = MainManager.Instance.CurrentKit;

        if (!InAppPurchaseManager.Instance.IsSubscribed)
        {
            if (kit.IsPremium)
            {
                SubscriptionCanvas.Instance.Present();
                return;
            }

            if (kit.IsLocked)
            {
                AlertManager.Instance.TryPurchaseWithCoins(kit.Name, kit.Price, () => PurchaseKit(kit));
                return;
            }
        }

        if (MainManager.Instance.isMultiplayer && !WalletManager.Instance.CanPurchaseWithCoins(kit.MultiplayerBid))
        {
            AlertManager.Instance.ShowNotEnoughCoins();
            return;
        }

        StopMusic();
        PrepareForLevelCanvas.Instance.Present();
    }

    /// <summary>
    /// Runs after the confirm alert has taken the coins, one per flying coin. The purchase is kept
    /// on the device at once; a signed-in player's account records it too. Then the kit is played.
    /// </summary>
    void PurchaseKit(Kit kit)
    {
        kit.IsPurchasedLocal = true;

        if (LoginManager.Instance.IsLoggedIn)
            StartCoroutine(API.PostPurchase(kit.Id, purchase => kit.IsPurchasedRemote = true));

        KitsManager.Instance.onPurchaseKit.Invoke(kit);
        UpdateContent();

        TryToPlay();
    }

    void OnDestroy()
    {
        _instance = null;

        if (InAppPurchaseManager.Instance != null)
            InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;
    }
}
