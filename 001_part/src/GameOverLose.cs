/*
 * Runs the losing game-over panel on top of the GameOverUI base. Start hides the lose label and
 * drops the foreground tiles to y 0. AnimateShow fades the label in and raises each tile to its
 * own height, then hands over to the base animation, and Hide reverses both. Show offers a
 * continue only when one is allowed and a rewarded ad is ready, and it logs the game as finished
 * when no continue is allowed. The hide callback is stored and run one second later, but only if
 * the panel has not been shown again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using TMPro;
using DG.Tweening;

public class GameOverLose : GameOverUI
{
    public RectTransform[] foregroundTiles;
    public TextMeshProUGUI loseLabel;
    public GameObject continueContainer;

    Action hideCallback;

    protected override float DelayToShow { get { return 1.3f; } }
    protected override float BackgroundTileDeltaDelay { get { return 0.1f; } }

    //----------------------------------------------------------------------------
    // Messages
    //----------------------------------------------------------------------------

    protected override void Start ()
    {
        base.Start();

        loseLabel.alpha = 0f;

        foreach (RectTransform tile in foregroundTiles)
            tile.anchoredPosition = new Vector2(tile.anchoredPosition.x, 0f);
    }

    //----------------------------------------------------------------------------
    // GameOverPanel
    //----------------------------------------------------------------------------

    public void Show(bool canContinue)
    {
        base.Show();

        if (!canContinue) AnalyticsLogGameFinished();

        bool show = canContinue && AdsManager.Instance.IsRewardedReady;
        continueContainer.SetActive(show);
    }

    public void Hide(Action callback)
    {
        loseLabel.DOFade(0f, 0.4f);

        foreach (RectTransform tile in foregroundTiles)
            tile.DOAnchorPosY(0f, 0.4f).SetEase(Ease.InCubic);

        hideCallback = callback;
        base.Hide();
        Invoke("OnHideAnimationFinish", 1f);
    }
    
    /// <summary>
    /// Heights for the first four tiles; any further tile gets 0 and stays at its starting height.
    /// </summary>
    float GetForegroundTileY(int index)
    {
        switch (index)
        {
            case 0:
                return -510.0f;
            case 1:
                return -401.0f;
            case 2:
                return -570.0f;
            case 3:
                return -479.0f;
        }
        return 0f;
    }

    protected override IEnumerator AnimateShow()
    {
        loseLabel.DOFade(1f, 0.4f).SetDelay(1f);

        int index = 0;
        foreach (RectTransform tile in foregroundTiles)
        {
            float y = GetForegroundTileY(index);
            // Higher tiles take longer to rise: y -510 gives 1 + 0.85 = 1.85 s, and y -401 about
            // 1.67 s. A tile at 0 takes 1 s.
            tile.DOAnchorPosY(y, 1f - y / 600f).SetEase(Ease.OutCubic).SetDelay(0.8f);
            index += 1;
        }

        yield return base.AnimateShow();
    }

    //----------------------------------------------------------------------------
    // Buttons
    //----------------------------------------------------------------------------

    public void WatchAdToContinue()
    {
        // Continue is requested only when the ad callback reports a reward; otherwise the panel
        // stays as it is.
        AdsManager.Instance.ShowRewarded((reward) =>
        {
            if (reward)
                LevelController.Instance.Continue();
        });
    }

    //----------------------------------------------------------------------------
    // Privates
    //----------------------------------------------------------------------------

    void OnHideAnimationFinish()
    {
        // A Show within the second leaves showing true, so the stale callback is kept and not run.
        if (!showing && hideCallback != null)
        {
            hideCallback();
            hideCallback = null;
        }
    }
}
