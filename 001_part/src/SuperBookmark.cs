/*
 * Bookmark banner that can be pulled down. Show drops the pink shape in with a bounce; after the
 * same 0.73 s delay it drops the logo, then starts a looping shine sweep. Hide raises the pink
 * shape back out. While the pointer is held, Update moves the whole object down by the drag curve
 * applied to how far the pointer has moved. Release springs it back to rest with an elastic ease.
 * The logo intro and the drag-return tween share mainAnimations, which is reset on pointer down
 * and up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class SuperBookmark : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Image pinkShape, logo, shine;
    /// <summary>
    /// The default curve maps pointer travel one-to-one onto the offset over 0 to 100.
    /// </summary>
    public AnimationCurve dragCurve = AnimationCurve.Linear(0, 0, 100, 100);

    bool isDown;

    float startPosition, defaultPosition;

    public bool canDrag = true;

    UniqueAnimations mainAnimations, childAnimations;

    void Awake()
    {
        defaultPosition = 0;

        // The pink shape starts at y 980, the same value Hide sends it back to.
        var pinkPos = pinkShape.rectTransform.anchoredPosition;
        pinkPos.y = 980;
        pinkShape.rectTransform.anchoredPosition = pinkPos;

        mainAnimations = UniqueAnimations.Create(gameObject);
        childAnimations = UniqueAnimations.Create(gameObject);
    }

    [ContextMenu("Show")]
    public void Show()
    {
        gameObject.SetActive(true);
        shine.enabled = false;

        mainAnimations.Reset();
        // Resets both holders so repeated Show calls don't stack sequences.
        childAnimations.Reset();

        childAnimations.Add
        (
            DOTween
                .Sequence()
                .Append(pinkShape.rectTransform.DOAnchorPosY(303, 0.73f).SetEase(Ease.InCubic))
                .Append(pinkShape.rectTransform.DOAnchorPosY(434, 0.3f).SetEase(Ease.OutCubic))
                .Append(pinkShape.rectTransform.DOAnchorPosY(303, 0.3f).SetEase(Ease.InCubic))
        );

        mainAnimations.Add(
            DOTween.Sequence().
                AppendInterval(0.73f).
                Append(logo.rectTransform.DOAnchorPosY(-200, 0.46f).SetEase(Ease.OutCubic)).
                Append(logo.rectTransform.DOAnchorPosY(-225, 0.23f).SetEase(Ease.InCubic)).
                AppendInterval(0.5f).
                AppendCallback(AnimateShineLoop)
        );
    }

    /// <summary>
    /// Loops until the next Show or Hide resets childAnimations; not in mainAnimations, so a drag
    /// does not stop it.
    /// </summary>
    void AnimateShineLoop()
    {
        shine.enabled = true;
        var seq = DOTween.Sequence();
        seq.Append(shine.rectTransform.DOAnchorPosY(-560, 1.5f).SetEase(Ease.InOutCubic));
        seq.AppendInterval(0.5f);
        seq.SetLoops(-1);
        seq.Play();
        childAnimations.Add(seq);
    }

    [ContextMenu("Hide")]
    public void Hide()
    {
        // Resetting childAnimations here is also what ends the shine loop.
        childAnimations.Reset();
        childAnimations.Add(pinkShape.rectTransform.DOAnchorPosY(980, 0.4f).SetEase(Ease.OutCubic));
    }

    void Update()
    {
        if (!isDown)
        {
            return;
        }

        Vector3 mousePos = Input.mousePosition;
        // startPosition is in screen pixels while defaultPosition is local y; the curve converts
        // between them.
        float offsetY = mousePos.y - startPosition;

        Vector3 fixedPos = transform.localPosition;
        // For example, a press at y 500 moved to 450 gives offsetY −50; the default curve gives
        // 50, so the local y becomes 0 − 50 = −50.
        fixedPos.y = defaultPosition - dragCurve.Evaluate(-offsetY);

        transform.localPosition = fixedPos;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(!canDrag)
        {
            return;
        }

        isDown = false;

        mainAnimations.Reset();
        mainAnimations.Add(transform.DOLocalMoveY(defaultPosition, 1f).SetEase(Ease.OutElastic));
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(!canDrag)
        {
            return;
        }

        isDown = true;
        startPosition = Input.mousePosition.y;

        mainAnimations.Reset();
    }
}
