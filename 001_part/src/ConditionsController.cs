/*
 * Fills its TextMeshPro text with a localized description whose %@1, %@2 and %@3 tags are replaced
 * by the week, month and year subscription prices, refreshing when the purchase manager reports
 * product updates. Since IsRequired returns false, Awake destroys the object and nothing is
 * subscribed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;

public class ConditionsController : MonoBehaviour
{

    void OnProductsUpdate() {
        UpdateText();
    }

    void OnDestroy() {
        // Mirrors Awake, which subscribes only when IsRequired is true.
        if (IsRequired && InAppPurchaseManager.Instance != null) {
            InAppPurchaseManager.Instance.onProductsUpdate -= OnProductsUpdate;
        }
    }

    void UpdateText() {
        // Newlines in the localized text are removed before prices are inserted.
        string texto = LanguageManager.GetText("app_decription_purchase", null).Replace("\n", string.Empty);
        texto = ReplaceWithProductPrice(texto, "%@1", InAppPurchaseManager.Instance.WeekSubscriptionId);
        texto = ReplaceWithProductPrice(texto, "%@2", InAppPurchaseManager.Instance.MonthSubscriptionId);
        texto = ReplaceWithProductPrice(texto, "%@3", InAppPurchaseManager.Instance.YearSubscriptionId);
        gameObject.GetComponent<TextMeshProUGUI>().SetText(texto);
    }

    string ReplaceWithProductPrice(string text, string tag, string productId) {
        Product product = InAppPurchaseManager.Instance.FindProduct(productId);
        // An unknown product id shows "-" in place of a price.
        string price = product != null ? product.metadata.localizedPriceString : "-";
        return text.Replace(tag, price);
    }

    public static bool IsRequired {
        get {
            return false;
        }
    }

    void Awake() {
        if (!IsRequired) {
            Destroy(gameObject);
        } else {
            InAppPurchaseManager.Instance.onProductsUpdate += OnProductsUpdate;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
         UpdateText();
    }

}
