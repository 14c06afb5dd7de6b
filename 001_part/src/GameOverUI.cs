/*
 * Base for a game-over screen. Start hides the canvas and puts the labels, tiles and buttons in
 * their hidden state, saving the label rest positions that Show and Hide tween between. Show
 * enables the canvas, tweens everything in, and schedules the hits, coins and progress text with
 * Invoke. Hide cancels those calls and tweens everything back out. RestartGame and BackToMenu
 * leave the screen, possibly after an interstitial.
 */
using DG.Tweening;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class GameOverUI : MonoBehaviour
{
	[Header("Background")]
	public RectTransform[] backgroundTiles;

	[Header("Default Labels")]
	public TextMeshProUGUI hitsLabel;
	public TextMeshProUGUI coinsLabel;
	public TextMeshProUGUI scoreLabel;
	public TextMeshProUGUI kitNameLabel;
	public TextMeshProUGUI progressLabel;

	[Header("Buttons")]
	public RectTransform backButton;
	public AnimatedButton[] buttons;

	[Header("Table")]
	public GameOverTable table;

	[Header("Coins")]
	public GameObject coinsRow;

	/// <summary>
	/// Guards Show and Hide so that each acts only on a change of state.
	/// </summary>
	protected bool showing;

    private Canvas canvas;
    private GraphicRaycaster raycaster;

    private float scoreLabelDefaultPosition;
    private float kitNameDefaultPosition;
    /// <summary>
    /// While hidden, labels sit this far from their saved rest y, which is 30 units lower.
    /// </summary>
    private float animateLabelsOffset = -30;
    private UniqueAnimations backgroundTilesAnimtions;

    /// <summary>
    /// Subclasses override these three to delay the entrance, stagger the tiles and set the tile
    /// slide duration. The defaults are no delay, no stagger and one second.
    /// </summary>
    protected virtual float DelayToShow { get { return 0; } }
    protected virtual float BackgroundTileDeltaDelay { get { return 0; } }
    protected virtual float BackgroundTileDuration { get { return 1; } }

	protected virtual void Start()
	{
		canvas = GetComponent<Canvas>();
		raycaster = GetComponent<GraphicRaycaster>();
		backgroundTilesAnimtions = UniqueAnimations.Create(gameObject);

        //  Hide canvas
        canvas.enabled = false;
		raycaster.enabled = false;

		//  Reset texts
		hitsLabel.text = string.Empty;
		scoreLabel.text = PointsCounterUI.Instance.GetPoints().ToString();
        // If CurrentKit is null, the ?. yields null for the whole chain and the label reads just
        // "KIT ".
        kitNameLabel.text = "KIT " + MainManager.Instance.CurrentKit?.Name.ToUpper();

		//  Reset tiles position
		foreach (var tile in backgroundTiles)
		{
			// Tiles start at y 0, the spot Hide slides them back to; Show slides them to -1400.
			tile.anchoredPosition = new Vector2(tile.anchoredPosition.x, 0);
		}

		foreach (var button in buttons)
		{
			button.Hide(false);
		}

        //  Reset back position
		backButton.pivot = new Vector2(0.5f, 1);

        kitNameLabel.alpha = 0;
        kitNameDefaultPosition = kitNameLabel.rectTransform.anchoredPosition.y;
        kitNameLabel.rectTransform.anchoredPosition += Vector2.up * animateLabelsOffset;

        scoreLabel.alpha = 0;
        scoreLabelDefaultPosition = scoreLabel.rectTransform.anchoredPosition.y;
        // Unlike the kit label, the score label is placed absolutely after its rest y is saved: at
        // (0, 183 - 30) = (0, 153).
        scoreLabel.rectTransform.anchoredPosition = Vector2.up * (183 + animateLabelsOffset);
    }

    [ContextMenu("Show")]
    public virtual void Show()
	{
		if (showing)
			return;
		showing = true;

        //  Show canvas
        canvas.enabled = true;
		raycaster.enabled = true;

		//  Stop animation if exists
		StopCoroutine("AnimateShow");
		StopCoroutine("AnimateHide");

		gameObject.SetActive(true);

        kitNameLabel.DOFade(1, 0.4f).SetEase(Ease.OutCubic).SetDelay(DelayToShow);
        kitNameLabel.rectTransform.DOAnchorPosY(kitNameDefaultPosition, 0.4f).SetEase(Ease.OutCubic).SetDelay(DelayToShow);

        scoreLabel.text = PointsCounterUI.Instance.GetPoints().ToString();
        scoreLabel.DOFade(1, 0.4f).SetEase(Ease.OutCubic).SetDelay(DelayToShow + 0.2f);
        scoreLabel.rectTransform.DOAnchorPosY(scoreLabelDefaultPosition, 0.4f).SetEase(Ease.OutCubic).SetDelay(DelayToShow + 0.2f);

		table.Show(DelayToShow + 0.4f);

        Invoke("ShowHits", 1);
        Invoke("ShowCoins", 1.2f);
		Invoke("ShowProgress", 1.2f);

		int index = 0;
		foreach (var button in buttons)
		{
			// Each button's Show is scheduled on that button, 0.2 s apart. With no DelayToShow,
			// the third button appears at 0.4 + 0.6 = 1.0 s.
			button.Invoke("Show", DelayToShow + index * 0.2f + 0.6f);
			index++;
		}

		// Stop if exists another tween animation
		AnimateBackgroundTiles(-1400, BackgroundTileDuration);

		// Back Animation
		backButton.DOPivotY(0, 0.4f).SetEase(Ease.OutCubic).SetDelay(DelayToShow + 1);

		StartCoroutine("AnimateShow");
	}

	protected virtual IEnumerator AnimateShow()
	{
		yield break;
	}

	protected virtual IEnumerator AnimateHide()
	{
		foreach (var button in buttons)
		{
			// Cancels Show calls still pending from Show, so a late-scheduled button cannot appear
			// after Hide.
			button.CancelInvoke("Show");
			button.Hide();
		}
		yield break;
	}

	/// <summary>
	/// Tile i starts after i * BackgroundTileDeltaDelay, and each tile moves for deltaDuration.
	/// With a delay of 0.1, the third tile starts at 0.2 s.
	/// </summary>
	public void AnimateBackgroundTiles(float position, float deltaDuration)
	{
		backgroundTilesAnimtions.Reset();
		
		int index = 0;
		foreach (var tile in backgroundTiles)
		{
			backgroundTilesAnimtions.Add(tile.DOAnchorPosY(position, deltaDuration).SetEase(Ease.InOutCubic).SetDelay(index * BackgroundTileDeltaDelay));
			index++;
		}
	}

	[ContextMenu("Hide")]
	public virtual void Hide()
	{
		if (!showing)
			return;
		showing = false;

		// The canvas stays enabled so the exit tweens remain visible; only raycasting is turned
		// off, which blocks UI input.
		raycaster.enabled = false;

		//  Stop animation if exists
		StopCoroutine("AnimateShow");
		StopCoroutine("AnimateHide");
		// Cancels ShowHits, ShowCoins and ShowProgress if Hide comes before they fire.
		CancelInvoke();

		//  Animate tiles
		AnimateBackgroundTiles(0, 1);

        //  Animate texts
        kitNameLabel.DOFade(0, 0.3f).SetEase(Ease.InCubic);
        kitNameLabel.rectTransform.DOAnchorPosY(kitNameDefaultPosition + animateLabelsOffset, 0.3f).SetEase(Ease.InCubic);

        scoreLabel.DOFade(0, 0.3f).SetEase(Ease.InCubic);
        scoreLabel.rectTransform.DOAnchorPosY(scoreLabelDefaultPosition + animateLabelsOffset, 0.3f).SetEase(Ease.InCubic);

		//  Animate table
		table.Hide(0);

        //  Animate back button
		backButton.DOPivotY(1, 0.4f).SetEase(Ease.InCubic);

		//  Animate buttons
		StartCoroutine("AnimateHide");
	}

	private void ShowHits()
	{
        // Shows the hit count in the named TextMesh Pro font, followed by the maximum, e.g. 12 /
        // 20.
        hitsLabel.text = string.Format("<font=\"Uni Sans Heavy SDF\">{0}</font> / {1}", LevelController.Instance.HitCount, LevelController.Instance.MaxHitCount);
    }

	private void ShowCoins()
	{
        if (coinsLabel == null)
            return;

        int hits = PadsManager.Instance.CoinsHit;

        //  Set Hits
        coinsLabel.text = hits.ToString();
    }

    private void ShowProgress()
    {
        if (progressLabel == null)
            return;

        // Progress is scaled to a percentage and rounded down, e.g. 0.876 becomes 87%.
        int progress = Mathf.FloorToInt(LevelController.Instance.Progress * 100);

        progressLabel.text = progress.ToString() + "%";
    }

	protected void AnalyticsLogGameFinished()
	{
		Kit kit = MainManager.Instance.CurrentKit;
		Analytics.KitEnd(kit, 
		                 LevelController.Instance.IsGameOverSuccess,
		                 LevelController.Instance.ScoreStars,
		                 PadsManager.Instance.CoinsHit,
						 LevelController.Instance.HitCount,
		                 LevelController.Instance.IsContinuing,
						 SpecialManager.Instance.ActivationCount);
	}

	public void RestartGame()
	{
        // Analytics are logged here only for a failed game that could still be continued.
        if (!LevelController.Instance.IsGameOverSuccess && LevelController.Instance.CanContinue)
        {
            AnalyticsLogGameFinished();
        }

        Action restartGame = LevelController.Instance.Restart;
        // With multiplyCoins set, the action runs at once; otherwise it is passed to
        // TryToShowInterstitial as its callback.
        if(LevelController.Instance.multiplyCoins)
            restartGame.Invoke();
        else
            AdsManager.Instance.TryToShowInterstitial(restartGame);
	}

	public void BackToMenu()
	{
        if (!LevelController.Instance.IsGameOverSuccess && LevelController.Instance.CanContinue)
        {
            AnalyticsLogGameFinished();
        }

        Action backToHome = delegate ()
        {
            if (LevelController.Instance.IsGameOverSuccess)
			    LevelController.Instance.BackToMusicPreview();
			else
				LevelController.Instance.BackToKitsMenu();
        };

        if (LevelController.Instance.multiplyCoins)
            backToHome.Invoke();
        else
            AdsManager.Instance.TryToShowInterstitial(backToHome);
    }
}
