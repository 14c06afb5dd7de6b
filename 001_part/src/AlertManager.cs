/*
 * Creates, configures and shows the app's popup alerts from prefabs assigned in the Inspector, and
 * exposes itself through a static Instance that is set in Awake. Every Show method follows the
 * same path. InstantiateAlert clones a prefab and returns its Alert component, and the method
 * casts it to the expected subtype. It then fills the alert's fields or its AlertData (title,
 * message and an ordered button list whose actions are the caller's callbacks), calls Show and
 * returns the alert to the caller. OpenedAlerts is only read here, to find the top sorting order
 * and any open loading alert; this class never adds to it or removes from it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This class is responsible for manage all app alerts.
/// </summary>
public class AlertManager : MonoBehaviour {

    /// <summary>
    /// Each AlertManager's Awake overwrites this, so with several in a scene the last one awakened
    /// is the one that all static callers reach.
    /// </summary>
    public static AlertManager Instance;

    [Header("Default alert prefabs")]
    [SerializeField] private GameObject alertMessagePrefab = null;
    [SerializeField] private GameObject alertCancelablePrefab = null;
    [SerializeField] private GameObject alertWithoutButtonPrefab = null;

    [Header("Custom alert prefabs")]
    [SerializeField] private GameObject managePowerUpsPrefab = null;
    [SerializeField] private GameObject interstitialPrefab = null;
    [SerializeField] private GameObject purchaseWithCoinsPrefab = null;
    [SerializeField] private GameObject receiveCoinsPrefab = null;
    [SerializeField] private GameObject receiveGemsPrefab = null;
    [SerializeField] private GameObject selectDifficultyPrefab = null;
    [SerializeField] private GameObject askForNotificationsPrefab = null;
    [SerializeField] private GameObject notEnoughCoinsPrefab = null;
    [SerializeField] private GameObject notEnoughGemsPrefab = null;
    [SerializeField] private GameObject loadingPrefab = null;

    [HideInInspector] public List<Alert> OpenedAlerts = new List<Alert>();

    // PROPERTIES

    public static int ReferenceSortingOrder { get { return 1000; } }

    /// <summary>
    /// Highest canvas sorting order among the alerts in OpenedAlerts, or 1000 when the list is
    /// empty. For example, alerts at 1000 and 1010 give 1010.
    /// </summary>
    public int CurrentAlertSortingOrder {
        get {
            return OpenedAlerts.Select(x => x.Canvas.sortingOrder).DefaultIfEmpty(ReferenceSortingOrder).Max();
        }
    }
    
    // MONO METHODS

    public void Awake() {
        Instance = this;
    }
    
    // MAIN
    
    public Alert ShowMessageOK(string title, string message, System.Action onClose = null) {
        return ShowMessage(title, message, LanguageManager.GetText("app_alert_ok"), onClose);
    }

    public Alert ShowMessageClose(string title, string message, System.Action onClose = null) {
        return ShowMessage(title, message, LanguageManager.GetText("app_generic_close"), onClose);
    }

    /// <summary>
    /// One-button alert whose button runs onClose. A null buttonTitle falls back to the localized
    /// "app_alert_ok" text, and forcesButtonClick is cleared, unlike the cancelable and button-less
    /// alerts.
    /// </summary>
    public AlertMessage ShowMessage(string title, string message, string buttonTitle = null, System.Action onClose = null) {
        AlertMessage alert = InstantiateAlert(alertMessagePrefab) as AlertMessage;
        alert.forcesButtonClick = false;
        alert.Data = new AlertData {
            title = title,
            message = message,
            buttons = new AlertButtonData[] {
                new AlertButtonData { title = buttonTitle ?? LanguageManager.GetText("app_alert_ok"), action = onClose },
            }
        };
		alert.Show();

        return alert;
    }

    public AlertWithoutButton ShowWithoutButton(string title, string message) {
        AlertWithoutButton alert = InstantiateAlert(alertWithoutButtonPrefab) as AlertWithoutButton;
        // Gets an empty button array, with forcesButtonClick set.
        alert.forcesButtonClick = true;
        alert.Data = new AlertData {
            title = title,
            message = message,
            buttons = new AlertButtonData[] {}
        };
		alert.Show();

        return alert;
    }

    public AlertDifficultySelection ShowDifficultySelector(System.Action onClose = null) {
        AlertDifficultySelection alert = InstantiateAlert(selectDifficultyPrefab) as AlertDifficultySelection;
        // Only onClose is set; no AlertData is assigned here.
        alert.onClose = onClose;
        alert.Show();

        return alert;
    }

    public AlertCancelable ShowCancelable(string title, string message, string mainButtonTitle = null, string cancelButtonTitle = null,
        System.Action onMainButton = null, System.Action onCancel = null) {
        AlertCancelable alert = InstantiateAlert(alertCancelablePrefab) as AlertCancelable;
        alert.forcesButtonClick = true;
        // Button order matters: index 0 is the cancel button and index 1 the main button. Null
        // titles fall back to the localized "app_generic_close" and "app_alert_ok" texts.
        alert.Data = new AlertData {
            title = title,
            message = message,
            buttons = new AlertButtonData[] {
                new AlertButtonData { title = cancelButtonTitle ?? LanguageManager.GetText("app_generic_close"), action = onCancel },
                new AlertButtonData { title = mainButtonTitle ?? LanguageManager.GetText("app_alert_ok"), action = onMainButton },
            }
        };
		alert.Show();

        return alert;
    }

    public AlertCancelable ShowCancelableYesNo(string title, string message, System.Action onYes = null,
        System.Action onNo = null, bool yesIsMainButton = true) {

        System.Action mainButtonCallback, cancelButtonCallback;
        string mainButtonTitle, cancelButtonTitle;

        // With yesIsMainButton false the roles swap. The main slot is labelled with the "no" text
        // and runs onNo, while the cancel slot shows "yes" and runs onYes.
        if (yesIsMainButton) {
            mainButtonCallback   = onYes;
            mainButtonTitle      = LanguageManager.GetText("app_generic_yes");
            cancelButtonCallback = onNo;
            cancelButtonTitle    = LanguageManager.GetText("app_generic_no");
        } else {
            mainButtonCallback = onNo;
            mainButtonTitle = LanguageManager.GetText("app_generic_no");
            cancelButtonCallback = onYes;
            cancelButtonTitle = LanguageManager.GetText("app_generic_yes");
        }

        return ShowCancelable(title, message, mainButtonTitle, cancelButtonTitle, mainButtonCallback, cancelButtonCallback);
    }

    public AlertPowerUpsManagement ShowPowerUpsManagement() {
        AlertPowerUpsManagement alert = InstantiateAlert(managePowerUpsPrefab) as AlertPowerUpsManagement;
        alert.forcesButtonClick = true;
        alert.Show();

        return alert;
    }

    public AlertInterstitial ShowInterstitial() {
        AlertInterstitial alert = InstantiateAlert(interstitialPrefab) as AlertInterstitial;
        alert.Show();
        return alert;
    }

    // UTILS
    
    private Alert InstantiateAlert(GameObject prefab) {
        // Callers rely on the prefab carrying an Alert of the subtype they cast to. The as cast
        // yields null on a mismatch or when no Alert is found, and the caller's next member access
        // then throws.
        GameObject alertGameObj = Instantiate(prefab);

        return alertGameObj.GetComponent<Alert>();
    }

    public AlertCancelable ShowAskForNotifications(System.Action onAllows = null, System.Action onCancel = null) {
        AlertCancelable alert = InstantiateAlert(askForNotificationsPrefab) as AlertCancelable;
        // Only button data is built, in the same cancel-then-main order as ShowCancelable. Title
        // and message stay null, and forcesButtonClick is not set.
        alert.Data = new AlertData {
            buttons = new AlertButtonData[] {
                new AlertButtonData { title = LanguageManager.GetText("app_generic_cancel"), action = onCancel },
                new AlertButtonData { title = LanguageManager.GetText("app_alert_notifications_yes_btn"), action = onAllows },
            }
        };
		alert.Show();

        return alert;
    }

    public AlertNotEnoughCoins ShowNotEnoughCoins() {
        AlertNotEnoughCoins alert = InstantiateAlert(notEnoughCoinsPrefab) as AlertNotEnoughCoins;
        alert.Data = new AlertData {
            buttons = new AlertButtonData[] {
                new AlertButtonData { title = LanguageManager.GetText("app_generic_cancel") },
                new AlertButtonData { title = LanguageManager.GetText("app_alert_not_enough_coins_btn"), action = () => StoreCanvas.Instance.Present(StoreCanvas.FocusContainer.Coins) }
            }
        };
        alert.Show();

        return alert;
    }

    public AlertMessage ShowNotEnoughCoinsWithoutStore() {
        // Variant with no store link: a plain ShowMessage with the default "app_alert_ok" button
        // and no close callback.
        return ShowMessage(
            LanguageManager.GetText("app_alert_not_enough_coins_title"),
            LanguageManager.GetText("app_alert_not_enough_coins_message")
        );
    }

    public AlertNotEnoughGems ShowNotEnoughGems() {
        AlertNotEnoughGems alert = InstantiateAlert(notEnoughGemsPrefab) as AlertNotEnoughGems;
        alert.Data = new AlertData {
            buttons = new AlertButtonData[] {
                new AlertButtonData { title = LanguageManager.GetText("app_generic_cancel") },
                new AlertButtonData { title = LanguageManager.GetText("app_alert_not_enough_gems_btn"), action = () => StoreCanvas.Instance.Present(StoreCanvas.FocusContainer.Gems) }
            }
        };
        alert.Show();

        return alert;
    }

    public Alert TryPurchaseWithCoins(string productName, int price, System.Action onBuy = null) {
        // The purchase is offered when the price is at most the wallet's coins. With 100 coins, a
        // price of 100 shows the confirmation and 101 shows the not-enough-coins alert. No
        // onCancel is forwarded from this path.
        if (price > WalletManager.Instance.Coins) {
            return ShowNotEnoughCoins();
        }
        return ShowPurchaseWithCoins(productName, price, onBuy);
    }

    public Alert ShowPurchaseWithCoins(string productName, int price, System.Action onBuy, System.Action onCancel = null) {
        AlertPurchaseWithCoins alert = InstantiateAlert(purchaseWithCoinsPrefab) as AlertPurchaseWithCoins;
        alert.productName = productName;
        alert.price       = price;
        alert.Data = new AlertData {
            title = LanguageManager.Format("app_alert_purchase_with_coins_title", productName, price),
            message = LanguageManager.GetText("app_alert_purchase_with_coins_message"),
            buttons = new AlertButtonData[] {
                new AlertButtonData { title = LanguageManager.GetText("app_generic_cancel"), action = onCancel },
                new AlertButtonData { title = LanguageManager.GetText("app_store_confirm_purchase_btn"), action = onBuy },
            }
        };
		alert.Show();

        return alert;
    }

    public AlertReceiveCoins ShowReceiveCoins(int coins, System.Action onClose = null) {
        AlertReceiveCoins alert = InstantiateAlert(receiveCoinsPrefab) as AlertReceiveCoins;
        // The amount and callback go straight onto the alert rather than through AlertData;
        // ShowReceiveGems does the same.
        alert.amount = coins;
        alert.onClose = onClose;
        alert.Show();

        return alert;
    }

    public AlertReceiveGems ShowReceiveGems(int gems, System.Action onClose = null) {
        AlertReceiveGems alert = InstantiateAlert(receiveGemsPrefab) as AlertReceiveGems;
        alert.amount = gems;
        alert.onClose = onClose;
        alert.Show();

        return alert;
    }

    public AlertLoading ShowLoading(string message = null, bool cancelable = false, System.Action onCancel = null) {
        // Only one loading alert is kept. If OpenedAlerts already holds one, an error is logged
        // and that alert is returned unchanged, so this call's message, cancelable flag and
        // onCancel are ignored.
        AlertLoading alert = OpenedAlerts.Find(x => x is AlertLoading) as AlertLoading;
        if (alert != null) {
            Debug.LogError("Loading alert is already opened.");
            return alert;
        }
        alert = InstantiateAlert(loadingPrefab) as AlertLoading;
        alert.cancelable = cancelable;
        // The null check inside the listener lets it be registered even when no callback was
        // given.
        alert.onCancel.AddListener(() => {
            if (onCancel != null) {
                onCancel();
            }
        });
        alert.Data = new AlertData {
            title = string.IsNullOrEmpty(message) ? LanguageManager.GetText("app_generic_loading") : message
        };
		alert.Show();

        return alert;
    }

    public void HideLoading() {
        // Hides the first loading alert found in OpenedAlerts and does nothing when none is open.
        var alert = OpenedAlerts.Find(x => x is AlertLoading);
        if (alert == null) {
            return;
        }
        alert.Hide();
    }
}
