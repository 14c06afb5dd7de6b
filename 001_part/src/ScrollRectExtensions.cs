/*
 * Scrolls a ScrollRect vertically so a given descendant sits in the middle of the viewport, with a
 * DOTween animation or at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class ScrollRectExtensions
{
    public static void ScrollTo(this ScrollRect scroll, RectTransform child, bool animated = true) {
        if (!child.IsChildOf(scroll.transform)) {
            Debug.Log("Could not scroll to an element that is not child of Scroll Rect.");
            return;
        }
        RectTransform scrollRect = scroll.transform as RectTransform;

        float contentHeight = scroll.content.rect.height;
        // Without a viewport the scroll rect's own height is used.
        float viewportHeight = scroll.viewport != null ? scroll.viewport.rect.height : scrollRect.rect.height;

        // Moves from the pivot to the child's vertical center; with pivot 0.5 this is
        // localPosition.y.
        float childY = child.localPosition.y - child.sizeDelta.y * (child.pivot.y - 0.5f);
        float posY = childY + viewportHeight * 0.5f;
        // With content 1000, viewport 200 and child center -500: posY -400, p 0.5, normalized 0.5;
        // a child center at -100 gives posY 0 and normalized 1, the top.
        float p = -posY / (contentHeight - viewportHeight);
        // Clamped so children near either end scroll only to the edge.
        float normalizedPosY = Mathf.Clamp01(1.0f - p);

        if (animated) {
            scroll.DOVerticalNormalizedPos(normalizedPosY, 0.5f).SetEase(Ease.InOutCubic);
        } else {
            scroll.verticalNormalizedPosition = normalizedPosY;
        }
    }

}
