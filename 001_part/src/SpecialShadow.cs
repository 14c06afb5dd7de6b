using DG.Tweening;
using UnityEngine;

/// <summary>
/// Overlay over the game background outside the special; it fades out while a special runs.
/// </summary>
public class SpecialShadow : MonoBehaviour
{
    public static SpecialShadow Instance;

    public SpriteRenderer shadow;

    private float shownAlpha;
    private UniqueAnimations animations;

    void Awake()
    {
        Instance = this;
        animations = UniqueAnimations.Create(gameObject);

        // The alpha set in the scene is the one Show returns to.
        shownAlpha = shadow.color.a;
    }

    public void Show()
    {
        animations.Reset();
        animations.Add(shadow.DOFade(shownAlpha, 0.4f).SetEase(Ease.OutCubic));
    }

    public void Hide()
    {
        animations.Reset();
        animations.Add(shadow.DOFade(0f, 0.4f).SetEase(Ease.InCubic));
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
