/*
 * Fades a row in while sliding it up 30 units into its layout position, and fades it out while
 * sliding it back down, taking 0.5 s in and 0.3 s out. IsVisible keeps Show and Hide alternating.
 * UniqueAnimations holds the row's tweens and is reset before each new pair is added. Awake leaves
 * the row transparent.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class GameOverTableRow : MonoBehaviour
{
    CanvasGroup canvasGroup;
    Vector2 defaultPosition;

    public bool IsVisible { get; private set; }

    const float animationOffset = -30f;

    UniqueAnimations animations;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        animations = UniqueAnimations.Create(gameObject);
        canvasGroup.alpha = 0f;
        // The resting position from the layout, which every Show slides to and Hide leaves from.
        defaultPosition = (transform as RectTransform).anchoredPosition;
    }

    public void Show(float delay = 0f)
    {
        // Repeated calls are ignored.
        if (IsVisible) return;

        IsVisible = true;
        RectTransform rect = transform as RectTransform;
        // Show restarts from 30 below the resting spot even if a Hide was part-way through.
        rect.anchoredPosition = defaultPosition + Vector2.up * animationOffset;

        animations.Reset();
        animations.Add(canvasGroup.DOFade(1f, 0.5f).SetEase(Ease.OutCubic).SetDelay(delay));
        animations.Add(rect.DOAnchorPosY(defaultPosition.y, 0.5f).SetEase(Ease.OutCubic).SetDelay(delay));
    }

    public void Hide(float delay = 0f)
    {
        if (!IsVisible) return;
        IsVisible = false;

        RectTransform rect = transform as RectTransform;

        animations.Reset();
        animations.Add(canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.InCubic).SetDelay(delay));
        animations.Add(rect.DOAnchorPosY(defaultPosition.y + animationOffset, 0.3f).SetEase(Ease.InCubic).SetDelay(delay));
    }
}
