/*
 * Drives the store screen. It chooses which offer containers are shown and how tall the scroll
 * content is from powerUpsOnly and the subscription state. It slides the owned power-ups strip in
 * and out and lowers the scroll viewport while any power-up is owned. Awake records the strip's
 * resting position and hides it instantly. Start then sets the viewport from the owned power-ups,
 * subscribes to purchase, power-up and scroll events, and fills in the subscription price.
 * OnDestroy detaches the inventory, power-up and purchase listeners and clears Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Purchasing;

public class StoreController : MonoBehaviour
{
    public static StoreController Instance;
    public ScrollRect scrollRect;

    public PowerUpsInventory inventory;

    /// <summary>
    /// Last normalized vertical scroll value seen by OnScrollDrag; the difference from the new
    /// value tells the scroll direction.
    /// </summary>
    private float oldScrollValue;

    /// <summary>
    /// Strip tweens and viewport tweens are held in separate UniqueAnimations instances, and each
    /// is reset before its own new tweens are added.
    /// </summary>
    private UniqueAnimations inventoryAnim;
    private UniqueAnimations viewportAnim;

    /// <summary>
    /// Shown position of the strip. The hidden position is this plus 500 units up.
    /// </summary>
    private Vector2 defaultInventoryPosition;

    /// <summary>
    /// Lets ShowInventory and HideInventory return early when the strip is already in the requested
    /// state.
    /// </summary>
    private bool isInventoryVisible;

    private bool viewportHasOffset;

    /// <summary>
    /// When true, UpdateContainers hides the gems, coins and subscription containers, shows
    /// finishContainer and shrinks the content to 1550 high.
    /// </summary>
    public bool powerUpsOnly = false;

    public TranslateText subscriptionPriceText;

    public Image backgroundTopImage;

    public Image backgroundBottomImage;

    public GameObject signatureContainer;
    public GameObject gemsContainer;
    public GameObject coinsContainer;
    public GameObject finishContainer;

    public Color passiveColor;
    public Color activeColor;

    public Color gemsColor;
    public Color coinsColor;
    public Color signatureColor;

    private void Awake()
    {
        Instance = this;

        inventoryAnim = UniqueAnimations.Create(gameObject);
        viewportAnim = UniqueAnimations.Create(gameObject);

        // Must run before HideInventory moves the strip; otherwise the hidden position would be
        // recorded as the resting one.
        defaultInventoryPosition = (inventory.transform as RectTransform).anchoredPosition;

        inventory.onCreateItem.AddListener(OnItemFocus);
        inventory.onEnfatizeItem.AddListener(OnItemFocus);

        // Set to true first so the HideInventory call below passes its guard and actually moves
        // the strip to its hidden state.
        isInventoryVisible = true;

        // viewportHasOffset is still false here, so this call returns at its guard. The anchor
        // only changes once Start or a power-up event asks for a different state.
        SetViewportOffset(false, false);

        HideInventory(animated: false);
    }

    public void ScrollToCoins()
    {
        scrollRect.ScrollTo(coinsContainer.transform as RectTransform, animated: false);   
    }

    public void ShowTermsOfUse()
    {
        Application.OpenURL("http://site.example/terms.htm");
    }

    public void ShowPrivacyPolicy()
    {
        Application.OpenURL("http://site.example/privacypolicy.htm");
    }

    /// <summary>
    /// None returns at once; any other value besides Coins or Gems also leaves the scroll position
    /// unchanged.
    /// </summary>
    public void ScrollToFocus(StoreCanvas.FocusContainer target)
    {
        if(target == StoreCanvas.FocusContainer.None)
        {
            return;
        }

        if(target == StoreCanvas.FocusContainer.Coins)
        {
            scrollRect.ScrollTo(coinsContainer.transform as RectTransform, animated: false);   
        }
        else if(target == StoreCanvas.FocusContainer.Gems)
        {
            scrollRect.ScrollTo(gemsContainer.transform as RectTransform, animated: false);
        }
    }

    void OnItemFocus(PowerUpsInventoryItem item)
    {
        ShowInventory();
    }

    void Start()
    {
        // Power-ups owned at launch show the strip through onCreateItem, so the viewport is lowered too.
        SetViewportOffset(PowerUpsManager.Instance.OwnedPowerUps.Count > 0, false);

        UpdateContainers();

        InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;
        InAppPurchaseManager.Instance.onProductsUpdate += OnProductsUpdate;

        PowerUpsManager.Instance.onAcquireFirstPowerUp.AddListener(OnAcquireFirstPowerUp);
        PowerUpsManager.Instance.onExpireAllPowerUps.AddListener(OnExpireAllPowerUps);

        scrollRect.onValueChanged.AddListener(OnScrollDrag);

        // Called directly so the price text is filled even if no products update arrives later.
        OnProductsUpdate();
    }

    void OnProductsUpdate()
    {
        // The localized price of the monthly subscription becomes the single format argument of
        // the translated text.
        subscriptionPriceText.arguments = new string[] { InAppPurchaseManager.Instance.FindProductLocalizedPrice(InAppPurchaseManager.Instance.MonthSubscriptionId) };
        subscriptionPriceText.UpdateText();
    }

    public void PrepareForShow()
    {
        UpdateContainers();
    }

    void OnSubscriptionUpdate(bool subscribed)
    {
        UpdateContainers();
    }

    /// <summary>
    /// All three offer containers are switched on first, and each case then turns off what doesn't
    /// apply. For example, a subscriber outside power-ups-only mode gets 750×3280 content, no
    /// signature container and a coinsColor bottom. A non-subscriber keeps all containers, with
    /// 4085 height and signatureColor.
    /// </summary>
    void UpdateContainers()
    {
        gemsContainer.SetActive(true);
        coinsContainer.SetActive(true);
        signatureContainer.SetActive(true);
        finishContainer.SetActive(powerUpsOnly);

        if(powerUpsOnly)
        {
            scrollRect.content.sizeDelta = new Vector2(750, 1550);

            coinsContainer.SetActive(false);
            signatureContainer.SetActive(false);
            gemsContainer.SetActive(false);

            backgroundBottomImage.color = passiveColor;

            return;
        }

        if(InAppPurchaseManager.Instance.IsSubscribed)
        {
            scrollRect.content.sizeDelta = new Vector2(750, 3280);
            signatureContainer.SetActive(false);

            backgroundBottomImage.color = coinsColor;
        }
        else
        {
            scrollRect.content.sizeDelta = new Vector2(750, 4085);

            backgroundBottomImage.color = signatureColor;
        }
    }

    void OnAcquireFirstPowerUp()
    {
        ShowInventory();
        // Tweens only while the canvas is active; otherwise the anchor jumps straight to the new
        // value.
        SetViewportOffset(offset: true, animated: this.IsCanvasActive());
    }

    void OnExpireAllPowerUps()
    {
        HideInventory();
        SetViewportOffset(offset: false, animated: this.IsCanvasActive());
    }

    public void RequestMontlySubscription()
    {
        InAppPurchaseManager.Instance.RequestPurchase(InAppPurchaseManager.Instance.MonthSubscriptionId);
    }

    /// <summary>
    /// Returns the strip to its resting position and full scale. When animated, this takes 0.4 s,
    /// with an OutBack overshoot on the scale.
    /// </summary>
    public void ShowInventory(bool animated = true)
    {
        if(isInventoryVisible)
        {
            return;
        }

        isInventoryVisible = true;

        inventoryAnim.Reset();

        RectTransform inventoryTransform = (inventory.transform as RectTransform);
        
        if (animated)
        {
            inventoryAnim.Add(inventoryTransform.DOAnchorPos(defaultInventoryPosition, 0.4f).SetEase(Ease.OutCubic));
            inventoryAnim.Add(inventoryTransform.DOScale(1f, 0.4f).SetEase(Ease.OutBack));
        }
        else
        {
            inventoryTransform.anchoredPosition = defaultInventoryPosition;
            inventoryTransform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The hidden state is 500 units above rest at 0.9 scale. The animated and instant branches
    /// must use the same values.
    /// </summary>
    public void HideInventory(bool animated = true)
    {
        if(!isInventoryVisible)
        {
            return;
        }

        isInventoryVisible = false;

        RectTransform inventoryTransform = (inventory.transform as RectTransform);
        
        inventoryAnim.Reset();

        if (animated)
        {
            inventoryAnim.Add(inventoryTransform.DOAnchorPos(defaultInventoryPosition + Vector2.up * 500, 0.4f).SetEase(Ease.InCubic));
            inventoryAnim.Add(inventoryTransform.DOScale(0.9f, 0.4f).SetEase(Ease.InCubic));
        }
        else
        {
            inventoryTransform.anchoredPosition = defaultInventoryPosition + Vector2.up * 500;
            inventoryTransform.localScale = Vector3.one * 0.9f;
        }
    }

    public void SetViewportOffset(bool offset, bool animated = true)
    {
        if(viewportHasOffset == offset)
        {
            return;
        }

        viewportHasOffset = offset;

        // The reference height turns 200 reference pixels into an anchor fraction. For example,
        // with a reference height of 2000, anchorMaxY = 1 − 200/2000 = 0.9; without the offset it
        // is 1.
        var scaler = GetComponentInParent<CanvasScaler>();

        var anchorMaxY = 1 - ((offset ? 200 : 0) / scaler.referenceResolution.y);

        Vector2 newAnchorMax = new Vector2(1, anchorMaxY);

        viewportAnim.Reset();

        if (animated)
        {
            viewportAnim.Add(scrollRect.viewport.DOAnchorMax(newAnchorMax, 0.4f).SetEase(Ease.InOutCubic));
        }
        else
        {
            scrollRect.viewport.anchorMax = newAnchorMax;
        }
    }

    /// <summary>
    /// The value is the normalized scroll position, where y = 1 is the top, so offsetY &lt; 0 means
    /// scrolling down. It does nothing unless power-ups are owned and the store canvas is visible.
    /// For example, with the content's anchored y at 150 and value.y going from 0.8 to 0.7 (offset
    /// −0.1), the strip hides. Scrolling back up, or content y ≤ 70, shows it.
    /// </summary>
    void OnScrollDrag(Vector2 value)
    {
        if(PowerUpsManager.Instance.OwnedPowerUps.Count == 0 || !StoreCanvas.Instance.IsVisible)
        {
            return;
        }

        // oldScrollValue is updated before the bottom check, so the next change is still measured
        // from this value.
        float offsetY = value.y - oldScrollValue;
        oldScrollValue = value.y;

        // At or past the bottom (y ≤ 0, including overscroll), the strip is left as it is.
        if(value.y <= 0)
        {
            return;
        }

        // This is the raw anchored y in content units, not a 0–1 value.
        float contentPositionY = scrollRect.content.anchoredPosition.y;

        if(contentPositionY > 70 && offsetY <= 0)
        {
            HideInventory();
        }
        else
        {
            ShowInventory();
        }
    }

    void OnDestroy()
    {   
        inventory.onCreateItem.RemoveListener(OnItemFocus);
        inventory.onEnfatizeItem.RemoveListener(OnItemFocus);

        // Null checks let teardown proceed when the managers are already gone.
        if(PowerUpsManager.Instance != null)
        {
            PowerUpsManager.Instance.onAcquireFirstPowerUp.RemoveListener(OnAcquireFirstPowerUp);
            PowerUpsManager.Instance.onExpireAllPowerUps.RemoveListener(OnExpireAllPowerUps);
        }

        if(InAppPurchaseManager.Instance != null)
        {
             InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;
             InAppPurchaseManager.Instance.onProductsUpdate -= OnProductsUpdate;
        }

        Instance = null;
    }
}
