/*
 * Shows the multiplayer bid on a badge that starts at zero scale and pops to full size with a coin
 * sound when Show is called.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class MPTransitionCoinsBadge : MonoBehaviour
{
    public TextMeshProUGUI label;

    void Start()
    {
        label.text = MainManager.Instance.multiplayerBidAmount.ToScoreString();
        var rectTransform = (RectTransform)transform;
        rectTransform.localScale = Vector3.zero;
    }

    public void Show()
    {
        Show(0);
    }

    public void Show(float delay)
    {
        var rectTransform = (RectTransform)transform;
        rectTransform.DOScale(1, 0.4f).SetEase(Ease.OutQuint).SetDelay(delay);
        // The sound plays when Show is called, not after the delay.
        AudioManager.Instance.ForcePlayEffect(AudioManager.COIN);
    }
}
