/*
 * Drives a modal popup on a camera-space canvas: Awake wires the backdrop and collapses the
 * window, Show registers the alert with AlertManager and animates it in, and Hide unregisters it,
 * runs onClose and animates it out. Buttons map by position, with index 0 acting as cancel and
 * index 1 as confirm, and assigning Data refreshes the button labels. The GameObject is destroyed
 * when the backdrop's hide fade completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System;
using UnityEngine.EventSystems;

public class Alert : MonoBehaviour {
    private Canvas canvas;

    public Image background;
    public RectTransform window;

    /// <summary>
    /// Guards Show and Hide, so a repeated call neither registers nor animates the alert twice.
    /// </summary>
    bool isVisible;
    /// <summary>
    /// Invoked from Hide, after any button action has run and before the hide animation starts.
    /// </summary>
    public Action onClose;

    public virtual float BackgroundOpacity {
        get {
            return 0.7f;
        }
    }

    public TextMeshProUGUI[] buttonLabels;

    public bool uppercaseButtonTitles = true;

    private AlertData data = new AlertData();
    public AlertData Data {
        get {
            return data;
        }
        set {
            data = value;
            UpdateContent();
        }
    }

    protected UniqueAnimations animations;

    /// <summary>
    /// When set, tapping the backdrop shakes the window instead of closing the alert.
    /// </summary>
    public bool forcesButtonClick;

    public Canvas Canvas {
        get {
            return canvas;
        }
    }

    protected virtual void Awake() {
        canvas = GetComponent<Canvas>();
        // Renders in front of the main camera; the sortingOrder set here is replaced in Show by
        // the value from CanvasNavigation.
        canvas.planeDistance = 30;
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = Camera.main;
        canvas.sortingOrder = 10;

        if (background != null) {
            // A pointer-down on the backdrop counts as a cancel attempt; the backdrop starts
            // transparent and ignores raycasts until Show enables them.
            var eventTrigger = background.gameObject.AddComponent<EventTrigger>();
            var onClick = new EventTrigger.Entry();
            onClick.eventID = EventTriggerType.PointerDown;
            onClick.callback.AddListener((_) => TryToCancel());
            eventTrigger.triggers.Add(onClick);

            background.color = background.color.WithAlpha(0);
            background.raycastTarget = false;
        }

        if (window != null) {
            // The window starts collapsed; AnimateShow later scales it up from 0.3 to 1.
            window.localScale = Vector3.zero;
            window.gameObject.AddComponent<AlertWindow>();
        }

        animations = UniqueAnimations.Create(gameObject);
    }

    public void TryToCancel() {
        if (forcesButtonClick) {
            ShakeWindow();
        } else {
            OnButtonClose();
        }
    }

    public virtual void OnButtonSuccess() {
        // Index 1 is the confirm button; with fewer than two buttons the alert only hides.
        if (Data.buttons.Length >= 2) {
            AlertButtonData b = Data.buttons[1];
            if (b.action != null) b.action();
        }

        Hide();
    }
    public virtual void OnButtonClose() {
        // Index 0 is the cancel button, which backdrop taps also reach through TryToCancel.
        if (Data.buttons.Length >= 1) {
            AlertButtonData b = Data.buttons[0];
            if (b.action != null) b.action();
        }

        Hide();
    }

    protected virtual void UpdateContent() {
        // Only pairs present on both sides are filled: three labels and two buttons set the first
        // two labels and leave the third unchanged.
        int count = Mathf.Min(buttonLabels.Length, Data.buttons.Length);
        for (int i = 0; i < count; i++) {
            var label = buttonLabels[i];
            string title = Data.buttons[i].title;
            label.text = uppercaseButtonTitles ? title.ToUpper() : title;
        }
    }

    [ContextMenu("Show")]
    public void Show() {
        if (isVisible) return;
        isVisible = true;

        canvas.sortingOrder = CanvasNavigation.NextOverAlertSortingOrder;

        AlertManager.Instance.OpenedAlerts.Add(this);

        if (background != null) {
            background.raycastTarget = true;
        }

        animations.Reset();
        AnimateShow();
    }
    public void Hide() {
        if (!isVisible) return;
        isVisible = false;

        AlertManager.Instance.OpenedAlerts.Remove(this);

        animations.Reset();

        // Runs before the hide animation, so listeners see the alert already removed from
        // OpenedAlerts.
        if (onClose != null) onClose();

        if (background != null) {
            background.raycastTarget = false;
        }

        AnimateHide();
    }

    protected virtual void AnimateShow() {
        if (window != null) {
            window.localScale = Vector3.one * 0.3f;
            animations.Add(window.DOScale(1, 0.6f).SetEase(Ease.OutBack));
        }

        if (background != null) {
            animations.Add(background.DOFade(BackgroundOpacity, 0.4f).SetEase(Ease.OutCubic));
        }
    }
    protected virtual void AnimateHide() {
        if (window != null) {
            animations.Add(window.DOScale(0, 0.3f).SetEase(Ease.InCubic));
        }

        if (background != null) {
            // Destruction hangs on this fade's OnComplete; the 0.3 s window shrink has finished by
            // the time this 0.35 s fade ends.
            animations.Add(background.DOFade(0, 0.35f).SetEase(Ease.InCubic).OnComplete(DestroyAlert));
        }
    }

    void DestroyAlert() {
        Destroy(gameObject);
    }

    private void ShakeWindow() {
        if (window == null) return;

        // Stops the window's running tweens, including an unfinished show scale, before shaking;
        // the rotation steps 3, -3, 2, -2, 1, -1, 0.5, -0.5, 0 degrees take 9 × 0.08 = 0.72 s,
        // while the scale pulse to 1.05 and back takes 0.45 s.
        window.DOKill(false);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(window.DOLocalRotate(Vector3.forward * 3, 0.08f));
        sequence.Append(window.DOLocalRotate(Vector3.forward * -3, 0.08f));
        sequence.Append(window.DOLocalRotate(Vector3.forward * 2, 0.08f));
        sequence.Append(window.DOLocalRotate(Vector3.forward * -2, 0.08f));
        sequence.Append(window.DOLocalRotate(Vector3.forward * 1, 0.08f));
        sequence.Append(window.DOLocalRotate(Vector3.forward * -1, 0.08f));
        sequence.Append(window.DOLocalRotate(Vector3.forward * 0.5f, 0.08f));
        sequence.Append(window.DOLocalRotate(Vector3.forward * -0.5f, 0.08f));
        sequence.Append(window.DOLocalRotate(Vector3.zero, 0.08f));
        sequence.Play();

        Sequence scaleSequence = DOTween.Sequence();
        scaleSequence.Append(window.DOScale(1.05f, 0.1f)).SetEase(Ease.InOutCubic);
        scaleSequence.Append(window.DOScale(1, 0.35f)).SetEase(Ease.InOutCubic);
        scaleSequence.Play();
    }
}
