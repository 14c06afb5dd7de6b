using UnityEngine;
using DG.Tweening;

/// <summary>
/// Badge on the main menu's Play button, shown while KitsManager has new kits the player has not
/// looked at.
/// </summary>
public class NewKitsBadge : MonoBehaviour
{
    public static NewKitsBadge Instance;

    private UniqueAnimations animations;
    private bool isVisible;

    void Awake()
    {
        Instance = this;
        // Starts collapsed; ShowIfNeeded grows it in.
        transform.localScale = Vector3.zero;

        animations = UniqueAnimations.Create(gameObject);
    }

    public void ShowIfNeeded(bool animated)
    {
        if (isVisible || !KitsManager.Instance.HasNewKits)
            return;

        isVisible = true;
        animations.Reset();

        if (animated)
        {
            transform.localScale = Vector3.one * 0.5f;
            animations.Add(transform.DOScale(1, 0.4f).SetEase(Ease.OutBack));
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }

    public void Hide(bool animated)
    {
        if (!isVisible)
            return;

        isVisible = false;
        animations.Reset();

        if (animated)
            animations.Add(transform.DOScale(0, 0.3f).SetEase(Ease.InBack));
        else
            transform.localScale = Vector3.zero;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
