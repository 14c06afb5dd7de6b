using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets the window be dragged with growing resistance and springs back on release.
/// </summary>
public class AlertWindow : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {
    private RectTransform rectTransform;
    private Vector2 defaultPosition;
    private Vector2 startDragPosition;

    private Tweener animation;

    void Awake() {
        rectTransform = transform as RectTransform;
        defaultPosition = rectTransform.anchoredPosition;
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // Stops any spring-back so the drag starts from where the window is.
        if (animation != null) animation.Kill(false);

        startDragPosition = eventData.position;
    }

    public void OnDrag(PointerEventData eventData) {
        Vector2 dragDiff = eventData.position - startDragPosition;
        float dragDistance = dragDiff.magnitude;
        // Log base dragDistance of 2 shrinks with distance: a 16 px drag gives 0.25 and a 4 px offset.
        // The base is kept at 2 or more, so a drag under 2 px is followed as it is.
        float factor = Mathf.Log(2f, Mathf.Max(dragDistance, 2f));
        float length = dragDistance * factor;

        rectTransform.anchoredPosition = defaultPosition + dragDiff.normalized * length;
    }

    public void OnEndDrag(PointerEventData eventData) {
        // Elastic ease over one second returns the window to its position at Awake.
        animation = rectTransform.DOAnchorPos(defaultPosition, 1).SetEase(Ease.OutElastic);
    }
}
