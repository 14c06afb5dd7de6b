/*
 * Passive power-up that is for sale only when the base rules allow it and the player has no
 * subscription.
 */
using UnityEngine;

public class PowerUpRemoveAds : PowerUpPassive {
    public override bool AvailableForPurchase {
        get {
            return base.AvailableForPurchase && !InAppPurchaseManager.Instance.IsSubscribed;
        }
    }
}
