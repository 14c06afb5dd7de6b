/*
 * Shows one StoreItem and starts its purchase when tapped. SetStoreItem stores the item and fills
 * the card. After that, pricing updates from StoreManager and product or subscription updates from
 * InAppPurchaseManager each redraw it through UpdateContent, and OnDestroy unsubscribes from all
 * three for each manager that still exists. The price icon comes from the enclosing
 * StoreSectionInstantiator by price type, while gem packages show the platform's localized price
 * with no icon. A tap is routed by item type either to the platform purchase or to StoreManager.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// One item of a store section: its picture, name and price, and a tap that starts its purchase.
[RequireComponent(typeof(AnimatedButton))]
public class StoreCard : MonoBehaviour
{
    [Header("Interface")]
    public Image image;
    public TextMeshProUGUI titleLabel;
    public TextMeshProUGUI priceLabel;
    public Image priceIcon;

    StoreItem item;
    AnimatedButton button;

    void Awake()
    {
        button = GetComponent<AnimatedButton>();
        // A tap before SetStoreItem matches no item type in OnClick and does nothing.
        button.onClick.AddListener(OnClick);
    }

    // Prices arrive later from the server (coins and gems) and from the platform store (money).
    void Start()
    {
        StoreManager.Instance.onUpdatePricing.AddListener(UpdateContent);
        InAppPurchaseManager.Instance.onProductsUpdate += UpdateContent;
        InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;
    }

    public void SetStoreItem(StoreItem item)
    {
        this.item = item;

        UpdateContent();
    }

    void OnSubscriptionUpdate(bool subscribed)
    {
        UpdateContent();
    }

    void UpdateContent()
    {
        image.sprite = item.storeSprite;
        titleLabel.text = Title;
        priceLabel.text = Price;

        // The section holds an icon per currency; a money price has none.
        var section = GetComponentInParent<StoreSectionInstantiator>();
        var icon = section == null ? null : section.priceIcons.FirstOrDefault(x => x.type == item.price.type);
        // Hidden when there is no section, no icon matches the price type, or the item is a gems
        // package, even if an icon matches.
        priceIcon.gameObject.SetActive(icon != null && !(item is GemsPackage));
        if (icon != null)
        {
            priceIcon.sprite = icon.icon;
        }

        // Availability is read again on every update, so a subscription change can enable or
        // disable the button.
        button.Interactable = item.AvailableForPurchase;
    }

    string Title
    {
        get
        {
            if (item is PowerUp)
            {
                return (item as PowerUp).LocalizedName;
            }
            if (item is CoinsPackage)
            {
                return (item as CoinsPackage).coinsToReceive.ToCoinsString();
            }
            if (item is GemsPackage)
            {
                return (item as GemsPackage).gems.ToCoinsString();
            }
            // Items of any other type show their Id as the title.
            return item.Id;
        }
    }

    string Price
    {
        get
        {
            var gemsPackage = item as GemsPackage;
            if (gemsPackage != null)
            {
                return InAppPurchaseManager.Instance.FindProductLocalizedPrice(gemsPackage.PurchaseId);
            }
            // Every item that is not a gems package shows its price value in coins format,
            // whatever its price type.
            return item.price.value.ToCoinsString();
        }
    }

    /// <summary>
    /// Items of any other type do nothing when tapped.
    /// </summary>
    void OnClick()
    {
        if (item is GemsPackage)
        {
            InAppPurchaseManager.Instance.RequestPurchase((item as GemsPackage).PurchaseId);
        }
        else if (item is PowerUp)
        {
            StoreManager.Instance.PurchasePowerUp(item as PowerUp);
        }
        else if (item is CoinsPackage)
        {
            StoreManager.Instance.PurchaseCoinsPackage(item as CoinsPackage);
        }
    }

    void OnDestroy()
    {
        // Each manager is checked for null, so a card destroyed after a manager skips
        // unsubscribing from it.
        if (StoreManager.Instance != null)
        {
            StoreManager.Instance.onUpdatePricing.RemoveListener(UpdateContent);
        }
        if (InAppPurchaseManager.Instance != null)
        {
            InAppPurchaseManager.Instance.onProductsUpdate -= UpdateContent;
            InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;
        }
    }
}
