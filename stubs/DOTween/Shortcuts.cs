// Stand-in for DOTween's shortcut extensions (Transform, RectTransform, UI, SpriteRenderer, TMP) the game calls.
using System;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener To<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration)
            => new TweenerCore<T, T, PlainOptions>(get, set, end, duration).SetTarget(target);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => To(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
            => To(t, () => t.localScale.y, v => { var s = t.localScale; s.y = v; t.localScale = s; }, endValue, duration);
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => To(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
            => To(t, () => t.localPosition.x, v => { var p = t.localPosition; p.x = v; t.localPosition = p; }, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
            => To(t, () => t.localPosition.y, v => { var p = t.localPosition; p.y = v; t.localPosition = p; }, endValue, duration);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var tw = new TweenerCore<Vector3, Vector3, PlainOptions>(() => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
            if (mode == RotateMode.Fast) tw.fix = (s, e) => new Vector3(s.x + Wrap(e.x - s.x), s.y + Wrap(e.y - s.y), s.z + Wrap(e.z - s.z));
            return tw.SetTarget(t);
        }

        static float Wrap(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }

        public static Tweener DOBlendableRotateBy(this Transform t, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 last = default;
            return To(t, () => last = default, v => { var d = v - last; last = v; t.localEulerAngles += d; }, byValue, duration);
        }

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato, float randomness)
        {
            Vector3 from = default;
            return To(t, () => { from = t.localPosition; return 0f; },
                k => t.localPosition = from + strength * (MathF.Sin(k * vibrato * 2 * MathF.PI) * (1 - k)), 1f, duration).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Ignores randomness and shakes along the strength vector only, as a sine that fades to
        /// zero; DOTween shakes in random directions.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration)
            => To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration)
            => To(t, () => t.anchoredPosition.x, v => { var p = t.anchoredPosition; p.x = v; t.anchoredPosition = p; }, endValue, duration);
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
            => To(t, () => t.anchoredPosition.y, v => { var p = t.anchoredPosition; p.y = v; t.anchoredPosition = p; }, endValue, duration);
        public static Tweener DOAnchorMax(this RectTransform t, Vector2 endValue, float duration)
            => To(t, () => t.anchorMax, v => t.anchorMax = v, endValue, duration);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
            => To(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration);
        public static Tweener DOPivotY(this RectTransform t, float endValue, float duration)
            => To(t, () => t.pivot.y, v => { var p = t.pivot; p.y = v; t.pivot = p; }, endValue, duration);

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
            => To(g, () => g.color.a, v => { var c = g.color; c.a = v; g.color = c; }, endValue, duration);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) => To(g, () => g.color, v => g.color = v, endValue, duration);
        public static Tweener DOFillAmount(this Image i, float endValue, float duration) => To(i, () => i.fillAmount, v => i.fillAmount = v, endValue, duration);
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
            => To(r, () => r.color.a, v => { var c = r.color; c.a = v; r.color = c; }, endValue, duration);
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) => To(g, () => g.alpha, v => g.alpha = v, endValue, duration);
        public static Tweener DOHorizontalNormalizedPos(this ScrollRect s, float endValue, float duration)
            => To(s, () => s.horizontalNormalizedPosition, v => s.horizontalNormalizedPosition = v, endValue, duration);
        public static Tweener DOVerticalNormalizedPos(this ScrollRect s, float endValue, float duration)
            => To(s, () => s.verticalNormalizedPosition, v => s.verticalNormalizedPosition = v, endValue, duration);

        public static Tweener DOScale(this TMP_Text t, float endValue, float duration)
            => To(t, () => t.transform.localScale, v => t.transform.localScale = v, new Vector3(endValue, endValue, endValue), duration);
        /// <summary>
        /// richTextEnabled and scrambleMode are ignored: tags are revealed character by character
        /// and no scramble characters appear, unlike DOTween.
        /// </summary>
        public static Tweener DOText(this TMP_Text t, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None)
            => To(t, () => t.text, v => t.text = v, endValue, duration);
    }
}
