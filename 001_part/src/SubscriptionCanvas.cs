/*
 * Subscription screen built on CanvasToggler. On show, the pricing panel starts at its hidden y of
 * −840 and slides to −176 while the demo container scales to 1. On hide, the demo scales to 0 and
 * pricing slides back down, and the animations controller is started or stopped alongside. A
 * successful subscription while the screen is visible clicks the back button.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class SubscriptionCanvas : CanvasToggler
{
    static SubscriptionCanvas _instance;

    /// <summary>
    /// When no instance exists, this asks the navigation manager to create the "subscription"
    /// canvas, then returns _instance, which this class's Awake sets.
    /// </summary>
    public static SubscriptionCanvas Instance
    {
        get
        {
            if(_instance == null)
            {
                SceneNavigationManager.Instance.CreateCanvas("subscription");
            }
            return _instance;
        }
    }

    protected override float BackgroundHideDelay
    {
        get
        {
            return 0.3f;
        }
    }

    public RectTransform demoContainer;
    public RectTransform pricingContainer;

    public float PricingAnchorPosY
    {
        get { return -176f; }
    }

    public float PricingHiddenAnchorPosY
    {
        get { return -840f; }
    }

    public float DemoAnchorPosY
    {
        get { return -100f; }
    }

    Tweener demoAnim;
    Tweener pricingAnim;

    public SubscriptionAnimationsController animationsController;

    /// <summary>
    /// base.Awake runs first. Both containers start at their shown positions, and AnimateShow then
    /// moves pricing to the hidden y before sliding it in.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _instance = this;

        demoContainer.anchoredPosition = Vector2.up * DemoAnchorPosY;
        pricingContainer.anchoredPosition = Vector2.up * PricingAnchorPosY;

        InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;
    }

    void OnSubscriptionUpdate(bool subscribed)
    {
        // Reacts only to a subscription becoming active while the screen is visible and a back
        // button is assigned.
        if(!subscribed || backButton == null || !IsVisible)
        {
            return;
        }

        var button = backButton.GetComponent<AnimatedButton>();
        button.Click();
    }

    /// <summary>
    /// Kills both running tweens so a new show or hide doesn't fight one still in progress.
    /// </summary>
    void StopAnimations()
    {
        if(demoAnim != null)
        {
            demoAnim.Kill();
            demoAnim = null;
        }

        if(pricingAnim != null)
        {
            pricingAnim.Kill();
            pricingAnim = null;
        }
    }

    protected override IEnumerator AnimateHide()
    {
        StopAnimations();

        demoAnim = demoContainer.DOScale(0f, 0.4f).SetEase(Ease.InCubic);
        pricingAnim = pricingContainer.DOAnchorPosY(PricingHiddenAnchorPosY, 0.4f).SetEase(Ease.InCubic);

        animationsController.StopAnimations();

        // The tweens run on their own; the coroutine ends at once rather than waiting the 0.4 s.
        yield break;
    }

    protected override IEnumerator AnimateShow()
    {
        StopAnimations();

        pricingContainer.anchoredPosition = Vector2.up * PricingHiddenAnchorPosY;

        demoAnim = demoContainer.DOScale(1, 0.4f).SetEase(Ease.OutBack);
        pricingAnim = pricingContainer.DOAnchorPosY(PricingAnchorPosY, 0.4f).SetEase(Ease.OutCubic);

        animationsController.StartAnimations();

        yield break;
    }

    void OnDestroy()
    {
        _instance = null;

        if(InAppPurchaseManager.Instance != null)
        {
            InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;
        }
    }
}
