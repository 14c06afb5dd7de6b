/*
 * Runs the multiplayer game-over screen as a sequence timed by Invoke delays. Show drops the
 * background and fades the gradient in. StartAnimations fills the podium one second later,
 * ReorderPodium slides the columns at 1.7 s, and RevealPositions at 2.4 s raises the columns, sets
 * the title, and schedules the buttons and the coin transfer. MPPodium.ShowUsers sets each
 * column's position, and ReorderPodium, RevealPositions and TransferCoins all read it, so
 * ShowUsers must run first. StartNewMatch and BackToMenu both go through an interstitial ad
 * attempt and do their work in its callback.
 */
using DG.Tweening;
using DG.Tweening.Core;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MPGameOver : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the static reference does not outlive this object.
    /// </summary>
    public static MPGameOver Instance;
    public Image background;
    public Transform titleContainer;
    public TextMeshProUGUI titleLabel;
    public TextMeshProUGUI coinsLabel;
    public ParticleSystem[] winParticles;
    public Image gradient;
    public AnimatedButton restartButton;
    public AnimatedButton backButton;
    public WalletController walletController;
    public TextMeshProUGUI restartCoinsLabel;

    void Awake()
    {
        Instance = this;
        // Parks the background 1334 units above its anchor so Show can bounce it down to 0. The
        // gradient and title start invisible so they can be animated in later.
        background.rectTransform.anchoredPosition = Vector2.up * 1334;
        gradient.color = gradient.color.WithAlpha(0);
        titleContainer.localScale = Vector3.zero;
        CanvasNavigation.DisableCanvas(this);
    }

    void Start()
    {
        restartButton.Hide(false);
        backButton.Hide(false);
    }

    public void Show()
    {
        CanvasNavigation.EnableCanvas(this);
        background.rectTransform.DOAnchorPosY(0, 1).SetEase(Ease.OutBounce);
        gradient.DOFade(1, 1).SetEase(Ease.OutCubic);
        // Scheduled to start just as the one-second drop and fade end.
        Invoke(nameof(StartAnimations), 1);
    }

    public void StartNewMatch()
    {
        AdsManager.Instance.TryToShowInterstitial(() =>
        {
            var kit = MainManager.Instance.CurrentKit;
            // Without enough coins for the kit's bid, the alert is shown, no match starts, and the
            // screen stays.
            if (!WalletManager.Instance.CanPurchaseWithCoins(kit.MultiplayerBid))
            {
                AlertManager.Instance.ShowNotEnoughCoinsWithoutStore();
                return;
            }
            // WillQuitScene runs before StartGame, so the level is told it is leaving before the
            // new match begins.
            LevelController.Instance.WillQuitScene();
            MultiplayerManager.Instance.StartGame(null);
        });
    }

    public void BackToMenu()
    {
        AdsManager.Instance.TryToShowInterstitial(LevelController.Instance.BackToMusicPreview);
    }

    void StartAnimations()
    {
        MPPodium.Instance.ShowUsers();
        // Reordering at 0.7 s comes before revealing at 1.4 s, so the columns slide to their ranks
        // before they grow and show coins.
        Invoke(nameof(RevealPositions), 1.4f);
        Invoke(nameof(ReorderPodium), 0.7f);
    }

    public void RevealPositions()
    {
        MPPodium.Instance.RevealPositions();
        restartCoinsLabel.text = MainManager.Instance.multiplayerBidAmount.ToCoinsString();
        // These delays count from this call. With RevealPositions at 2.4 s after Show, the buttons
        // appear at about 3.8 s and 4.0 s.
        restartButton.Invoke("Show", 1.4f);
        backButton.Invoke("Show", 1.6f);
        ShowTitle();
    }

    void ReorderPodium()
    {
        MPPodium.Instance.ReorderColumns(true);
    }

    void ShowTitle()
    {
        // Setting play position in title
        var position = MPGameController.Instance.MainPlayerPosition;
        // Any position other than 1 to 3 leaves the title text as it was.
        switch (position)
        {
            case 1: titleLabel.text = LanguageManager.GetText("mp_first"); break;
            case 2: titleLabel.text = LanguageManager.GetText("mp_second"); break;
            case 3: titleLabel.text = LanguageManager.GetText("mp_third"); break;
        }
        // Set coin award in title and show wallet badge
        var coins = MPGameController.Instance.CoinsForPosition(position);
        coinsLabel.text = LanguageManager.Format("mp_won_coins", coins).ToUpper();
        if (coins > 0)
        {
            walletController.Show();
            // Only a positive award shows the wallet and, one second later, sends coins to it.
            Invoke(nameof(TransferCoins), 1);
        }
        // Animate title according to position
        if (position == 1) // Win animation
        {
            Invoke(nameof(ShowTitleSuccess), 0.4f);
        }
        else
        {
            ShowTitleFailed();
        }
    }

    void TransferCoins()
    {
        var column = MPPodium.Instance.MainPlayerColumn;
        var from = (RectTransform)column.coinsLabel.transform;
        var to = (RectTransform)walletController.transform;
        var coins = MPGameController.Instance.CoinsForMainPlayer;
        // The progress callback adds the reported count to the coins held at level start, so the
        // wallet text climbs from its starting total as coins arrive.
        TransactionController.Instance.Transfer(from, to, coins, null, (int count) =>
        {
            walletController.SetCoinsText(LevelController.Instance.CoinsOnStart + count);
        });
    }

    void ShowTitleSuccess()
    {
        titleContainer.DOScale(1, 0.4f).SetEase(Ease.OutBack);
        PlayWinParticles();
    }

    void ShowTitleFailed()
    {
        // A non-winning title starts at 95% scale and fully transparent, then grows and fades in
        // over one second.
        titleContainer.localScale = Vector3.one * 0.95f;
        titleContainer.DOScale(1, 1).SetEase(Ease.InOutCubic);
        titleLabel.alpha = 0;
        coinsLabel.alpha = 0;
        titleLabel.DOFade(1, 1).SetEase(Ease.InOutCubic);
        coinsLabel.DOFade(1, 1).SetEase(Ease.InOutCubic);
    }

    void PlayWinParticles()
    {
        foreach (var particles in winParticles)
        {
            particles.Play();
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
