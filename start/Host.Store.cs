// The host's part for the store, purchases, power-ups and ads: their managers, canvases and alerts.
using System.Collections.Generic;
using UnityEngine;

public static partial class Host
{
    static IEnumerable<GameObject> StoreManagers()
    {
        var powerUps = Prefab("PowerUpsManager");
        var manager = powerUps.AddComponent<PowerUpsManager>();
        Set(manager, "activePowerUps", new PowerUpActive[0]);
        Set(manager, "passivePowerUps", new PowerUpPassive[0]);
        yield return powerUps;
        yield return Prefab("StoreManager", typeof(StoreManager));
        yield return Prefab("InAppPurchaseManager", typeof(InAppPurchaseManager));
        var ads = Prefab("AdsManager");
        ads.AddComponent<AdsManager>().androidConfig = new AdsConfig();
        yield return ads;
    }

    static IEnumerable<(string id, GameObject prefab)> StoreCanvases()
    {
        yield break;
    }

    static void StoreAlerts(AlertManager alerts)
    {
    }
}
