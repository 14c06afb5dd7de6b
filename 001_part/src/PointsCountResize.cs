/*
 * Keeps this rect's width at the text's width plus wOffset. The width is set at Start and tweened
 * over 0.15 s afterwards.
 */
using DG.Tweening;
using UnityEngine;

public class PointsCountResize : MonoBehaviour {
    public RectTransform textRect;
    public float wOffset;
    private RectTransform rectTransform;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(wOffset + textRect.rect.width, rectTransform.rect.height);
    }

    void Update()
    {
        // Only gaps of 10 or more trigger a tween; e.g. 101 against a target of 110 is left as it
        // is.
        if(rectTransform.sizeDelta.x - (wOffset + textRect.rect.width) >= 10 || rectTransform.sizeDelta.x - (wOffset + textRect.rect.width) <= -10)
        {
            rectTransform.DOSizeDelta(new Vector2(wOffset + textRect.rect.width, rectTransform.rect.height), 0.15f);
        }
    }
}
