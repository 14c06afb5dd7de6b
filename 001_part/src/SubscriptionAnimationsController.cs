using UnityEngine;
using DG.Tweening;

// Demo on the subscription screen: the items pulse one after another, over and over, while the
// screen is shown.
public class SubscriptionAnimationsController : MonoBehaviour
{
    public RectTransform[] items;

    Sequence animation;

    public void StartAnimations()
    {
        StopAnimations();

        animation = DOTween.Sequence();

        foreach (var item in items)
        {
            animation.Append(item.DOScale(1.1f, 0.3f).SetEase(Ease.OutCubic));
            animation.Append(item.DOScale(1f, 0.3f).SetEase(Ease.InCubic));
        }

        animation.AppendInterval(0.6f);
        animation.SetLoops(-1);
    }

    public void StopAnimations()
    {
        if (animation != null)
        {
            animation.Kill();
            animation = null;
        }

        foreach (var item in items)
        {
            item.localScale = Vector3.one;
        }
    }
}
