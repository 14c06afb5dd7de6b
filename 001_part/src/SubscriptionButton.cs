/*
 * Shows and buys one subscription period. ProductId maps the period to the week, month or year id
 * from the purchase manager. UpdateLabels writes that product's localized price into the price
 * label and passes it as the argument of the description's translated text. RequestPurchase asks
 * the manager to buy the product. Labels refresh in Start and on every products update until
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using TMPro;

public class SubscriptionButton : MonoBehaviour
{
    public enum SubscriptionPeriod { Week, Month, Year };

    public TextMeshProUGUI periodLabel;
    public TextMeshProUGUI descriptionLabel;
    public TextMeshProUGUI priceLabel;

    public SubscriptionPeriod period;

    string ProductId
    {
        get
        {
            switch(period)
            {
                case SubscriptionPeriod.Week:
                    return InAppPurchaseManager.Instance.WeekSubscriptionId;

                case SubscriptionPeriod.Month:
                    return InAppPurchaseManager.Instance.MonthSubscriptionId;

                case SubscriptionPeriod.Year:
                    return InAppPurchaseManager.Instance.YearSubscriptionId;

            }

            // Reached only when period holds a value outside the three named ones.
            return null;
        }
    }

    void Start()
    {
        InAppPurchaseManager.Instance.onProductsUpdate += OnProductsUpdate;

        UpdateLabels();
    }

    void OnProductsUpdate()
    {
        UpdateLabels();
    }

    void UpdateLabels()
    {
        string price = InAppPurchaseManager.Instance.FindProductLocalizedPrice(ProductId);

        // Either label may be left unassigned. A description label is expected to carry a
        // TranslateText component.
        if(priceLabel != null)
        {
            priceLabel.text = price;
        }

        if(descriptionLabel != null)
        {
            var translate = descriptionLabel.GetComponent<TranslateText>();

            translate.arguments = new string[] { price };
            translate.UpdateText();
        }
    }

    public void RequestPurchase()
    {
        InAppPurchaseManager.Instance.RequestPurchase(ProductId);
    }

    void OnDestroy()
    {
        if(InAppPurchaseManager.Instance != null)
        {
            InAppPurchaseManager.Instance.onProductsUpdate -= OnProductsUpdate;
        }
    }
}
