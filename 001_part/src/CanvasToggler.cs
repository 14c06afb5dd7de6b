/*
 * Shows and hides a UI canvas with animations. Present and Dismiss go through CanvasNavigation,
 * while Show and Hide do the visible work: they set the sort order, fire the will/did events,
 * toggle rendering and raycasting, fade the background, slide the back button and scale the listed
 * items. Each of Show and Hide kills the other's pending background sequence and delayed disable,
 * so quickly alternating calls leave the canvas in the state of the last call. Subclasses can
 * override the timings and coroutines, and every Show or Hide kills the tweens registered through
 * PlayAnim.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(GraphicRaycaster))]
public class CanvasToggler : MonoBehaviour
{
    /// <summary>
    /// Unity does not serialize this field, so it stays null until code assigns it at runtime.
    /// </summary>
    [System.NonSerialized]
    public string id;

    protected Canvas canvas;
    protected GraphicRaycaster raycaster;

    [Header("Initial")]
    public bool isInitialCanvas = false;
    public bool showsOverAlerts;

    [Header("Canvas Properties")]
    public bool startsHidden = true;

    [Header("Assignments")]
    public Image background;
    public RectTransform backButton;
    /// <summary>
    /// Captured in Awake so that Show can put the button back after Hide's slide-out.
    /// </summary>
    Vector2 backButtonPosition;

    public ScrollRect scrollToReset;
    public ScrollHeaderController headerController;
    public RectTransform[] itemsToAnimate;

    [Header("Background music")]
    public bool overridesBackgroundMusic = true;
    public bool backgroundMusic = true;

    [Header("Events")]
    public UnityEvent onWillShow = new UnityEvent();
    public UnityEvent onShow = new UnityEvent();
    public UnityEvent onWillHide = new UnityEvent();
    public UnityEvent onHide = new UnityEvent();
    /// <summary>
    /// Holds the tweens registered through PlayAnim; ClearAnimations kills and forgets them on each
    /// Show or Hide.
    /// </summary>
    List<Tweener> animations = new List<Tweener>();
    public UnityEvent onDismiss = new UnityEvent();

    /// <summary>
    /// Subclasses can override these. BackgroundOpacity is also the alpha Awake gives a canvas that
    /// starts visible.
    /// </summary>
    protected virtual float BackgroundShowDelay => 0;
    protected virtual float BackgroundHideDelay => 0;
    protected virtual float BackgroundOpacity => 1;
    protected virtual float BackgroundShowDuration => 0.3f;

    public virtual bool HidePreviousCanvases => true;
    public virtual float ItemsToAnimateDelay => 0.07f;
    public virtual bool AutoSetSortOrder => true;

    /// <summary>
    /// Hide's one-second delayed callback that turns rendering off. Show kills it, so a canvas
    /// shown again within that second stays enabled.
    /// </summary>
    private Tween disableAnimation;
    /// <summary>
    /// Holds the current background fade. It is killed before a new fade starts, so two fades never
    /// run at once.
    /// </summary>
    private Sequence backgroundAnimation;

    public Canvas Canvas => canvas;
    public bool IsVisible => isVisible;
    public bool IsPresented => CanvasNavigation.IsPresented(this);

    private bool isVisible;

    /// <summary>
    /// Matches rendering, raycasting and background alpha to startsHidden, so a hidden canvas
    /// begins transparent and ignores input.
    /// </summary>
    protected virtual void Awake()
    {
        canvas = GetComponent<Canvas>();
        raycaster = GetComponent<GraphicRaycaster>();

        // Uses the main camera when no world camera was assigned in the Inspector.
        if (canvas.worldCamera == null)
            canvas.worldCamera = Camera.main;

        if (backButton != null)
            backButtonPosition = backButton.anchoredPosition;

        if (background != null)
            background.color = background.color.WithAlpha(startsHidden ? 0 : BackgroundOpacity);

        canvas.enabled = !startsHidden;
        isVisible = !startsHidden;

        if (startsHidden)
            DisableInteraction();
        else
            EnableInteraction();
    }

    /// <summary>
    /// Stopping the coroutines by name works because Show and Hide start them by name. The
    /// registered tweens are then killed without being completed.
    /// </summary>
    void ClearAnimations()
    {
        StopCoroutine("AnimateShow");
        StopCoroutine("AnimateHide");

        animations.ForEach(x => x.Kill(false));
        animations.Clear();
    }

    protected void PlayAnim(Tweener tweener)
    {
        animations.Add(tweener);
    }

    public virtual void Present() { Present(null); }

    /// <summary>
    /// The listener added here stays on onDismiss until Dismiss invokes it once and removes all
    /// listeners.
    /// </summary>
    public virtual void Present(UnityAction onDismiss)
    {
        if (onDismiss != null)
            this.onDismiss.AddListener(onDismiss);

        CanvasNavigation.Push(this);
    }

    /// <summary>
    /// Listeners run before they are removed and before the navigation pop.
    /// </summary>
    public void Dismiss()
    {
        onDismiss.Invoke();
        onDismiss.RemoveAllListeners();
        CanvasNavigation.Pop();
    }

    protected virtual void WillShow() { }
    protected virtual void WillHide() { }

    public void Show()
    {
        // When AutoSetSortOrder is on, showsOverAlerts decides which CanvasNavigation counter
        // supplies the sorting order.
        if (AutoSetSortOrder)
        {
            if (showsOverAlerts)
                Canvas.sortingOrder = CanvasNavigation.NextOverAlertSortingOrder;
            else
                canvas.sortingOrder = CanvasNavigation.NextUnderAlertSortingOrder;
        }

        onWillShow.Invoke();
        WillShow();

        isVisible = true;
        // Cancels a disable still pending from an earlier Hide.
        if (disableAnimation != null)
            disableAnimation.Kill(false);

        canvas.enabled = true;
        EnableInteraction();

        if (scrollToReset != null)
            scrollToReset.verticalNormalizedPosition = 1;

        if (backgroundAnimation != null)
            backgroundAnimation.Kill(false);

        if (background != null)
        {
            backgroundAnimation = DOTween.Sequence();
            backgroundAnimation.AppendInterval(BackgroundShowDelay);
            backgroundAnimation.Append(background.DOFade(BackgroundOpacity, BackgroundShowDuration).SetEase(Ease.OutCubic));
            backgroundAnimation.Play();
        }

        if (backButton != null)
        {
            // Stops a slide-out still running from Hide.
            backButton.DOKill();
            backButton.anchoredPosition = backButtonPosition;
        }

        if (headerController != null)
            headerController.Show(true);

        // Items pop in one after another. With the default 0.07 s step, the third item starts at
        // 0.14 s, and each grows from zero to full scale over 0.4 s.
        float delay = 0;
        foreach (var item in itemsToAnimate)
        {
            item.DOKill();
            item.localScale = Vector3.zero;
            item.DOScale(1, 0.4f).SetDelay(delay).SetEase(Ease.OutBack);
            delay += ItemsToAnimateDelay;
        }

        // Cleared after the item tweens are started; those scale tweens are not registered in the
        // list, so they are not killed here (a pending Hide's were killed on each item above).
        ClearAnimations();
        StartCoroutine("AnimateShow");
        onShow.Invoke();
    }

    public void Hide()
    {
        onWillHide.Invoke();
        WillHide();

        // Input is cut off at once while the visuals keep animating.
        isVisible = false;
        if (disableAnimation != null)
            disableAnimation.Kill(false);

        DisableInteraction();

        if (backButton != null)
            backButton.DOAnchorPosX(backButtonPosition.x - 100, 0.4f).SetEase(Ease.InCubic);

        if (headerController != null)
            headerController.Hide(true);

        if (backgroundAnimation != null)
            backgroundAnimation.Kill(false);

        if (background != null)
        {
            backgroundAnimation = DOTween.Sequence();
            backgroundAnimation.AppendInterval(BackgroundHideDelay);
            backgroundAnimation.Append(background.DOFade(0, 0.3f).SetEase(Ease.InCubic));
            backgroundAnimation.Play();
        }

        // Rendering stays on for one second so the fades and scale-outs can finish, and then the
        // canvas is disabled. A Show during that second kills this sequence.
        var animation = DOTween.Sequence();
        animation.AppendInterval(1);
        animation.AppendCallback(() => canvas.enabled = false);
        disableAnimation = animation;

        foreach (var item in itemsToAnimate)
        {
            // Each item shrinks after its own random delay of up to 0.2 s.
            item.DOScale(0, 0.4f).SetEase(Ease.InCubic).SetDelay(Random.Range(0, 0.2f));
        }

        ClearAnimations();
        StartCoroutine("AnimateHide");
        onHide.Invoke();
    }

    /// <summary>
    /// Does nothing by default. Show and Hide start these overridable coroutines after
    /// ClearAnimations.
    /// </summary>
    protected virtual IEnumerator AnimateShow()
    {
        yield break;
    }

    protected virtual IEnumerator AnimateHide()
    {
        yield break;
    }

    /// <summary>
    /// Toggles rendering only and leaves isVisible, the events, the raycaster and the animations
    /// unchanged.
    /// </summary>
    public void ShowCanvas()
    {
        canvas.enabled = true;
    }

    public void HideCanvas()
    {
        canvas.enabled = false;
    }

    public void EnableInteraction()
    {
        raycaster.enabled = true;

        // If the back button has an AndroidEscapeButton, it is enabled and disabled together with
        // the raycaster.
        var esc = backButton == null ? null : backButton.GetComponent<AndroidEscapeButton>();
        if (esc != null)
            esc.Enable();
    }

    public void DisableInteraction()
    {
        raycaster.enabled = false;

        var esc = backButton == null ? null : backButton.GetComponent<AndroidEscapeButton>();
        if(esc != null)
            esc.Disable();
    }
}
