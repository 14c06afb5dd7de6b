/*
 * Keeps its object active only while the user is subscribed, applying the current status at Start
 * and following later subscription updates until it is destroyed.
 */
using UnityEngine;

public class SettingsSubscriptionButton : MonoBehaviour
{
    void Start() {
        InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;
        OnSubscriptionUpdate(InAppPurchaseManager.Instance.IsSubscribed);
    }

    void OnSubscriptionUpdate(bool subscribed) {
        gameObject.SetActive(subscribed);
    }

    void OnDestroy() {
        if (InAppPurchaseManager.Instance != null) {
            InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;
        }
    }
}
