using DG.Tweening;
using UnityEngine;

/// <summary>
/// Gradient behind the pads while a special runs: a top and a bottom sprite fading in with the
/// default colours, which a power-up may change before it starts its special.
/// </summary>
public class SpecialBackground : MonoBehaviour
{
    public SpriteRenderer top;
    public SpriteRenderer bottom;

    public Color defaultTopColor = Color.white;
    public Color defaultBottomColor = Color.white;

    private UniqueAnimations animations;

    void Awake()
    {
        animations = UniqueAnimations.Create(gameObject);

        top.color = defaultTopColor.WithAlpha(0f);
        bottom.color = defaultBottomColor.WithAlpha(0f);
    }

    public void Show()
    {
        // The colours are taken at each Show, so a change made while hidden applies to the next one.
        top.color = defaultTopColor.WithAlpha(top.color.a);
        bottom.color = defaultBottomColor.WithAlpha(bottom.color.a);

        animations.Reset();
        animations.Add(top.DOFade(1f, 0.4f).SetEase(Ease.OutCubic));
        animations.Add(bottom.DOFade(1f, 0.4f).SetEase(Ease.OutCubic));
    }

    public void Hide()
    {
        animations.Reset();
        animations.Add(top.DOFade(0f, 0.4f).SetEase(Ease.InCubic));
        animations.Add(bottom.DOFade(0f, 0.4f).SetEase(Ease.InCubic));
    }
}
