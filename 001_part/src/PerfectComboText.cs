using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows the combo multiplier (ComboMultiplier) while it is above 1 and feeds each perfect to the
/// perfect counter (PerfectCanvasController).
/// </summary>
public class PerfectComboText : MonoBehaviour
{
    public static PerfectComboText Instance;

    public ComboMultiplier multiplier;

    private bool isVisible;
    private UniqueAnimations animations;

    void Awake()
    {
        Instance = this;
        animations = UniqueAnimations.Create(gameObject);

        transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Called on every perfect hit.
    /// </summary>
    public void Beat()
    {
        multiplier.UpdateScale();
        PerfectCanvasController.Instance.AddCombo();
    }

    public void UpdateVisibility()
    {
        bool visible = BonusManager.Instance.Multiplier > 1;
        if (visible == isVisible)
            return;

        isVisible = visible;
        animations.Reset();

        if (visible)
        {
            multiplier.UpdateSprite();
            AudioManager.Instance.PlayEffect(AudioManager.MULTIPLIER);
            animations.Add(transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack));
        }
        else
        {
            animations.Add(transform.DOScale(0f, 0.2f).SetEase(Ease.InCubic));
        }
    }

    public void NextMultiplier()
    {
        AudioManager.Instance.PlayEffect(AudioManager.MULTIPLIER);
        multiplier.AnimateNext();
    }

    /// <summary>
    /// Also called when the streak breaks, which ends the perfect counter's combo.
    /// </summary>
    public void UpdateMultiplierText()
    {
        multiplier.UpdateSprite();

        if (BonusManager.Instance.PerfectScore == 0 && PerfectCanvasController.Instance.ComboCounter > 0)
            PerfectCanvasController.Instance.KillCombo();
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
