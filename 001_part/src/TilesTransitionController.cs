/*
 * Plays a screen transition as overrides of the base class's Show and Hide: a logo and a row of
 * tiles slide down from far above into place, then fall out far below. Awake parks everything at
 * the high start offset. Show drops the tiles one after another, then the logo, and calls the
 * completion when the logo lands. Hide sends the logo first, then the tiles in reverse order, and
 * after the first tile either destroys the object or parks everything again. Every tween goes into
 * one UniqueAnimations instance that is reset before each transition, and isVisible turns repeated
 * Show or Hide calls into no-ops.
 */
using DG.Tweening;
using UnityEngine;

public class TilesTransitionController : TransitionController
{
    public RectTransform logo;
    public RectTransform[] tiles;

    public bool destroysOnHide = true;

    private const float WillShowOffset = 1616f;
    private const float ShownOffset = 94f;
    private const float DidShowOffset = -1647f;

    private bool isVisible;
    private UniqueAnimations tilesAnimations;

    protected override void Awake()
    {
        base.Awake();
        this.tilesAnimations = UniqueAnimations.Create(this.gameObject);

        this.PrepareToShow();

    }

    private void PrepareToShow()
    {
        // Vector2.up times the offset also sets the logo's x to 0, while the tiles keep their x
        // and only change y.
        this.logo.anchoredPosition = Vector2.up * WillShowOffset;
        foreach (var tile in this.tiles)
        {
            tile.anchoredPosition = new Vector2(tile.anchoredPosition.x, WillShowOffset);
        }
    }

    protected override void Show(TweenCallback completion)
    {
        if (this.isVisible) { return; }
        this.isVisible = true;

        this.tilesAnimations.Reset();

        var tileIndex = 0;
        // Tile i waits i*0.25 s, so four tiles start at 0, 0.25, 0.5 and 0.75 s. The logo waits
        // 4*0.25 = 1 s, lands last at 1.6 s and fires the completion.
        var intervalDuration = 0.25f;
        var animationDuration = 0.6f;
        foreach (var tile in this.tiles)
        {
            this.tilesAnimations.Add(tile.DOAnchorPosY(ShownOffset, animationDuration).SetDelay(tileIndex*intervalDuration).SetEase(Ease.OutCubic));
            tileIndex++;
        }

        this.tilesAnimations.Add(this.logo.DOAnchorPosY(0f, animationDuration)
            .SetDelay(intervalDuration * this.tiles.Length)
            .SetEase(Ease.OutCubic)
            .OnComplete(completion));
    }

    [ContextMenu("Hide")]
    protected override void Hide()
    {
        if (!this.isVisible) { return; }
        this.isVisible = false;

        // Starting at 1 delays even the last tile by 0.2 s, so the logo leaves first. Tile 0 gets
        // the largest delay, Length*0.2, and only its tween calls OnHideFinished, so with no tiles
        // that call never happens.
        var tileIndex = 1;

        var intervalDuration = 0.2f;
        var animationDuration = 0.4f;

        this.tilesAnimations.Reset();
        this.tilesAnimations.Add(this.logo.DOAnchorPosY(DidShowOffset, animationDuration)
            .SetEase(Ease.InCubic));

        for (var index = this.tiles.Length - 1; index >= 0; index--)
        {
            var tile = this.tiles[index];
            if (tileIndex == this.tiles.Length)
            {
                this.tilesAnimations.Add(
                    tile.DOAnchorPosY(DidShowOffset, animationDuration).SetDelay(tileIndex * intervalDuration)
                        .SetEase(Ease.InCubic).OnComplete(this.OnHideFinished));
            }
            else
            {
                this.tilesAnimations.Add(
                    tile.DOAnchorPosY(DidShowOffset, animationDuration).SetDelay(tileIndex * intervalDuration)
                        .SetEase(Ease.InCubic));
            }
            tileIndex++;
        }
    }

    private void OnHideFinished()
    {
        if (this.destroysOnHide)
        {
            Destroy(gameObject);
        }
        else
        {
            // Parking the logo and tiles at the start offset lets a later Show run from the same
            // positions as the first one.
            this.PrepareToShow();
        }
    }
}
