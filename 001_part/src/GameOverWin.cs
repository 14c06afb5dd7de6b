/*
 * Runs the winning game-over panel on top of GameOverUI. Show logs the finished game and shows the
 * best-score label only for a new high score. It offers coin doubling when a rewarded ad is ready
 * and moves the table to fit. After 3.2 s it opens the wallet and sends the hit coins into it.
 * AnimateShow pops the stars in order, filling them up to the score's star count with one sound
 * each, then bounces in the best label. A rewarded ad runs MultiplyCoins, which displays five
 * times the coins and sends four times more.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class GameOverWin : GameOverUI
{
    /// <summary>
    /// Indexed by star position, so the nth filled star plays the nth sound.
    /// </summary>
    string[] StarsEffects =
    {
        AudioManager.STAR_1,
        AudioManager.STAR_2,
        AudioManager.STAR_3,
        AudioManager.STAR_4,
        AudioManager.STAR_5
    };

    public TranslateText multiplyCoinsText;
    public GameObject doubleCoins;

    [Header("Stars")]
    public Sprite filledStar;
    public Sprite emptyStar;
    public Image[] stars;

    [Header("Others")]
    public WalletController walletController;
    public TextMeshProUGUI bestLabel;
    public RectTransform coinsIcon;

    float[] starScales;

    protected override float DelayToShow { get { return 1.3f; } }
    protected override float BackgroundTileDeltaDelay { get { return 0.1f; } }

    //----------------------------------------------------------------------------
    // Messages
    //----------------------------------------------------------------------------

    protected override void Start ()
    {
        base.Start();

        // Each star's authored x scale is saved before the star shrinks to zero, so ShowStar can
        // grow it back to that size.
        starScales = new float[stars.Length];
        for (int index = 0; index < stars.Length; index++)
        {
            Image image = stars[index];
            starScales[index] = image.transform.localScale.x;
            image.transform.localScale = Vector3.zero;
        }

        bestLabel.transform.localScale = Vector3.zero;
        bestLabel.alpha = 0f;

        // The offer text gets 5 as its first argument, matching the multiplier MultiplyCoins
        // applies.
        multiplyCoinsText.arguments[0] = 5.ToString();
        multiplyCoinsText.UpdateText();
    }

    void ShowReceiveCoins()
    {
        StartCoroutine(AnimateReceiveCoins(PadsManager.Instance.CoinsHit, 3.2f));
    }

    //----------------------------------------------------------------------------
    // Buttons
    //----------------------------------------------------------------------------

    public void WatchToDoubleCoins()
    {
        if (!AdsManager.Instance.IsRewardedReady)
            return;
        
        AdsManager.Instance.ShowRewarded(OnWatchRewarded);
        // The offer is hidden as soon as the ad is requested, whatever its outcome, and the table
        // moves to close the gap.
        doubleCoins.SetActive(false);
		UpdateTableOffset();
    }

	private void UpdateTableOffset ()
	{
		RectTransform rect = table.transform as RectTransform;
		// The table sits at y -24 while the offer is shown and at -70 without it.
		float offset = doubleCoins.activeSelf ? -24f : -70f;
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, offset);
	}

    //----------------------------------------------------------------------------
    // Privates
    //----------------------------------------------------------------------------

    IEnumerator MultiplyCoins()
    {
        LevelController.Instance.multiplyCoins = true;

        yield return new WaitForSeconds(0.6f);

        int coins = PadsManager.Instance.CoinsHit;
        // ShowReceiveCoins already sends the hit coins once, so the label shows the 5× total while
        // only 4× more is transferred. For example, 10 hit coins display 50 and send 40.
        coinsLabel.DOText((coins * 5).ToString(), 0.4f, false, ScrambleMode.Numerals);

        StartCoroutine(AnimateReceiveCoins(coins * 4));

        Analytics.DoubleCoins(MainManager.Instance.CurrentKit, coins);
    }

    void OnWatchRewarded(bool success)
    {
        if (success)
            StartCoroutine(MultiplyCoins());
    }

    void ShowStar(int index)
    {
        int starsCount = LevelController.Instance.ScoreStars;
        bool isActive = index < starsCount;
        float scale = starScales[index];

        Image image = stars[index];
        image.sprite = isActive ? filledStar : emptyStar;

        if (index < starsCount)
        {
            string sfxName = StarsEffects[index];
            AudioManager.Instance.ForcePlayEffect(sfxName);
        }

        image.transform.DOScale(scale, 0.6f).SetEase(Ease.OutBack);
    }

    IEnumerator AnimateReceiveCoins(int coinCount, float delay = 0f)
    {
        // The delay is split 70/30 around opening the wallet: 3.2 s waits 2.24 s, shows the
        // wallet, then waits 0.96 s. Realtime waits ignore timeScale.
        yield return new WaitForSecondsRealtime(delay * 0.7f);

        walletController.gameObject.SetActive(true);
        walletController.Show();
        yield return new WaitForSecondsRealtime(delay * 0.3f);
        
        int coins = PadsManager.Instance.CoinsHit;
        // With zero hit coins the coroutine ends before any transfer, and this also applies to the
        // doubled grant.
        if (coins == 0) yield break;

        TransactionController.Instance.Transfer
        (
            coinsIcon,
            walletController.transform as RectTransform,
            Vector2.zero,
            Vector2.one * 30f,
            coinCount,
            (count) => { }, 
            (index) =>
            {
                // Each call of this per-coin callback adds one coin, so the balance climbs step by
                // step rather than all at once.
                WalletManager.Instance.Coins += 1;
            });
    }

    //----------------------------------------------------------------------------
    // GameOverPanel
    //----------------------------------------------------------------------------

    public override void Show()
    {
        AnalyticsLogGameFinished();

        bestLabel.gameObject.SetActive(LevelController.Instance.IsHighestScore);

        bool show = AdsManager.Instance.IsRewardedReady;
        doubleCoins.SetActive(show);
        UpdateTableOffset();

        base.Show();

        ShowReceiveCoins();
    }

    protected override IEnumerator AnimateShow()
    {
        // Stars start 0.6 s in and appear 0.1 s apart, and the best label follows 0.3 s after the
        // last one.
        yield return new WaitForSeconds(0.6f);

        for (int index = 0; index < stars.Length; index++)
        {
            ShowStar(index);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.3f);

        bestLabel.transform.localScale = Vector3.one * 0.9f;
        bestLabel.DOFade(1f, 0.4f).SetEase(Ease.OutCubic);
        bestLabel.DOScale(1f, 1f).SetEase(Ease.OutElastic);
    }

    protected override IEnumerator AnimateHide()
    {
        // The back button animates out, then the base hide takes the buttons out.
        backButton.DOPivotY(1f, 0.4f).SetEase(Ease.InCubic);

        yield return base.AnimateHide();
    }
}
