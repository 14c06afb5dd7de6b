/*
 * Fades every Graphic on a transform and its children together with DOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class DOTweenExtensions
{
    public static Tweener[] DOFadeChildren(this Transform target, float alpha, float duration, Ease ease = Ease.InOutCubic) {

        // Includes the target's own Graphic and, by default, only active objects; the returned
        // tweeners follow this order.
        Graphic[] graphics = target.GetComponentsInChildren<Graphic>();
        Tweener[] tweeners = new Tweener[graphics.Length];

        int i = 0;
        foreach (Graphic graphic in graphics) {
            tweeners[i] = graphic.DOFade(alpha, duration).SetEase(ease);
            i ++;
        }

        return tweeners;
    }
}
