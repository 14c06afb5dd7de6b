/*
 * Registers the three subscription ids and every gems package's PurchaseId with the store, then
 * starts Unity Purchasing with this object as its listener. Once the store is up, OnInitialized
 * keeps the controller and extensions, sets the saved subscription flag from the receipts and
 * tells the UI the products and prices are ready. Each purchase passes through ProcessPurchase,
 * which checks the receipt and then either sets the subscription flag or adds the package's gems.
 * Failures other than a cancel show an alert.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

// Persistent singleton over the platform store: the week, month and year subscriptions and the
// gems packages. The subscription state is kept in "active_subscription" until the store answers.
public class InAppPurchaseManager : MonoBehaviour, IStoreListener
{
    public static InAppPurchaseManager Instance;

    const string PREF_ACTIVE_SUBSCRIPTION = "active_subscription";

    [Header("Subscriptions")]
    [SerializeField] private string weekSubscriptionId = string.Empty;
    [SerializeField] private string monthSubscriptionId = string.Empty;
    [SerializeField] private string yearSubscriptionId = string.Empty;

    public Action<bool> onSubscriptionUpdate;
    public Action onProductsUpdate;

    private IStoreController controller;
    private IExtensionProvider extensions;

    public string WeekSubscriptionId { get { return weekSubscriptionId; } }
    public string MonthSubscriptionId { get { return monthSubscriptionId; } }
    public string YearSubscriptionId { get { return yearSubscriptionId; } }

    /// <summary>
    /// Read from the saved flag, so it has an answer before the store starts and after a restart.
    /// </summary>
    public bool IsSubscribed
    {
        get { return UserPreferences.GetBool(PREF_ACTIVE_SUBSCRIPTION); }
    }

    string[] SubscriptionIds
    {
        get { return new string[] { weekSubscriptionId, monthSubscriptionId, yearSubscriptionId }; }
    }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// StoreManager.Instance must already hold its gems packages here. They are consumables so they
    /// can be bought again; subscriptions are not.
    /// </summary>
    void Start()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var id in SubscriptionIds)
        {
            builder.AddProduct(id, ProductType.Subscription);
        }

        foreach (var package in StoreManager.Instance.GemsPackages)
        {
            builder.AddProduct(package.PurchaseId, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public Product FindProduct(string productId)
    {
        // Null before OnInitialized or for an empty id, which FindProductLocalizedPrice shows as
        // "-".
        if (controller == null || string.IsNullOrEmpty(productId))
        {
            return null;
        }

        return controller.products.WithID(productId);
    }

    public string FindProductLocalizedPrice(string productId)
    {
        var product = FindProduct(productId);
        return product != null ? product.metadata.localizedPriceString : "-";
    }

    public void RequestPurchase(string productId)
    {
        // Before initialization the purchase fails at once with PurchasingUnavailable, and since
        // that is not a cancel the failure alert shows.
        if (controller == null)
        {
            OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
            return;
        }

        Debug.Log("IAP: Request purchase " + productId);
        controller.InitiatePurchase(productId);
    }

    // The store gives the owned subscriptions back through ProcessPurchase.
    public void RestorePurchases()
    {
        if (extensions == null)
        {
            OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
            return;
        }

        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("IAP: Restore finished: " + result));
    }

    void SetSubscribed(bool subscribed)
    {
        // With no change nothing is saved and onSubscriptionUpdate is not raised, so listeners
        // hear only real changes.
        if (subscribed == IsSubscribed)
        {
            return;
        }

        UserPreferences.SetBool(PREF_ACTIVE_SUBSCRIPTION, subscribed);
        UserPreferences.Save();

        if (onSubscriptionUpdate != null)
        {
            onSubscriptionUpdate(subscribed);
        }
    }

    // True only when the product has a receipt from the store that names it as purchased.
    bool HasValidReceipt(Product product)
    {
        if (product == null || !product.hasReceipt)
        {
            return false;
        }

        // The receipt's Store field picks the parser. An Apple receipt lists every purchase, so
        // any entry with this id counts; otherwise the Android receipt's own productId must match
        // and its purchaseState be 0.
        var receipt = JsonUtility.FromJson<StoreReceipt>(product.receipt);

        if (receipt.Store == "AppleAppStore")
        {
            return AppleReceiptWrapper.GetAppleReceiptFormated(product.receipt).Any(x => x.productID == product.definition.id);
        }

        var data = AndroidReceiptWrapper.FormatReceipt(product.receipt).data;
        return data.productId == product.definition.id && data.purchaseState == 0;
    }

    #region IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP: Initialized.");

        this.controller = controller;
        this.extensions = extensions;

        // Checked on each start, so a subscription whose receipt is gone clears the flag, and one
        // whose receipt is present sets it again.
        SetSubscribed(SubscriptionIds.Any(x => HasValidReceipt(FindProduct(x))));

        if (onProductsUpdate != null)
        {
            onProductsUpdate();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP: Initialize failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var product = e.purchasedProduct;
        string productId = product.definition.id;

        if (!HasValidReceipt(product))
        {
            Debug.LogError("IAP: Invalid receipt for " + productId);
            // Complete is returned here too, so the store does not hand the invalid purchase back.
            return PurchaseProcessingResult.Complete;
        }

        if (SubscriptionIds.Contains(productId))
        {
            SetSubscribed(true);
            return PurchaseProcessingResult.Complete;
        }

        // An id matching neither a subscription nor a package is completed without any credit.
        var package = StoreManager.Instance.GemsPackages.FirstOrDefault(x => x.PurchaseId == productId);
        if (package != null)
        {
            WalletManager.Instance.Gems += package.gems;
            // Saved at once, so the new gems are on disk before the store is told the purchase is
            // complete.
            UserPreferences.Save();
            AlertManager.Instance.ShowReceiveGems(package.gems);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("IAP: Purchase failed: " + reason);

        // A cancel by the player is logged but shows no alert.
        if (reason == PurchaseFailureReason.UserCancelled)
        {
            return;
        }

        AlertManager.Instance.ShowMessageOK(LanguageManager.GetText("app_store_purchase_failed_title"),
            LanguageManager.GetText("app_store_purchase_failed_message"));
    }

    #endregion
}
