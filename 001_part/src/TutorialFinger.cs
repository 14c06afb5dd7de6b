/*
 * Pulses the object's scale in an endless loop from Start: it shrinks to 0.9 over 0.6 s, returns
 * to 1 over 0.5 s, then pauses 1.5 s.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialFinger : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        this.StartAnimation();
    }

    private void StartAnimation()
    {
        var animSeq = DOTween.Sequence();
        animSeq.Append(this.transform.DOScale(0.9f, 0.6f).SetEase(Ease.OutBack));
        animSeq.Append(this.transform.DOScale(1f, 0.5f).SetEase(Ease.OutCubic));
        animSeq.AppendInterval(1.5f);
        animSeq.SetLoops(-1);
    }
}
