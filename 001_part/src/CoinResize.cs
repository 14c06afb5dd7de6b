/*
 * Keeps a coin counter's container as wide as its coin icon plus its text, and sets its vertical
 * position once from the screen's aspect ratio. Start caches the RectTransform that Update then
 * uses, so Update relies on Start having run first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CoinResize : MonoBehaviour
{
    public RectTransform coinRect;
    public RectTransform textRect;

    RectTransform rectTransform;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        // The starting width is exactly the coin width plus the text width, and the current height
        // is kept.
        rectTransform.sizeDelta = new Vector2(coinRect.rect.width + textRect.rect.width, rectTransform.rect.height);


        RectTransform rectTr = transform as RectTransform;
        if (rectTr == null) return;

        float iPhoneXAspectRatio = 1125f / 2436f;
        float aspectRatio = (float)Screen.width / (float)Screen.height;

        Vector2 newPos = rectTr.anchoredPosition;

        // A ratio more than 0.01 away from 1125/2436 gets -36, and a ratio that close gets the
        // lower -86.
        if (Mathf.Abs(aspectRatio - iPhoneXAspectRatio) > 0.01f)
        {
            newPos.y = -36f;
        }
        else
        {
            newPos.y = -86f;
        }

        rectTr.anchoredPosition = newPos;
    }

    void Update()
    {
        // A gap of 11 or more either way starts a 0.15 s tween to the sum plus 10. For example,
        // coin 40, text 120 and width 100 give -60, so the width heads to 170, and the remaining
        // gap of 10 no longer triggers.
        if (rectTransform.sizeDelta.x - (coinRect.rect.width + textRect.rect.width) >= 11 || rectTransform.sizeDelta.x - (coinRect.rect.width + textRect.rect.width) <= -11)
        {
            rectTransform.DOSizeDelta(new Vector2(coinRect.rect.width + textRect.rect.width + 10, rectTransform.rect.height), 0.15f);
        }

    }
}
