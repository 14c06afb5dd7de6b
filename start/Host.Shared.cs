// The host's part for the shared screens: the alert prefabs of AlertManager and the settings canvas.
using System.Collections.Generic;
using UnityEngine;

public static partial class Host
{
    static GameObject alertManagerPrefab;

    /// <summary>The AlertManager each scene holds (it is not persistent), with its alert prefabs.</summary>
    public static AlertManager SceneAlerts()
    {
        if (alertManagerPrefab == null)
        {
            alertManagerPrefab = Prefab("AlertManager");
            var alerts = alertManagerPrefab.AddComponent<AlertManager>();
            KitsAlerts(alerts);
            StoreAlerts(alerts);
        }
        return Object.Instantiate(alertManagerPrefab).GetComponent<AlertManager>();
    }

    static IEnumerable<(string id, GameObject prefab)> SharedCanvases()
    {
        yield break;
    }
}
