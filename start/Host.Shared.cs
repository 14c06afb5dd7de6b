// The host's part for the shared screens: the alert prefabs of AlertManager and the settings canvas.
using System.Collections.Generic;
using UnityEngine;

public static partial class Host
{
    static GameObject AlertManagerPrefab()
    {
        var go = Prefab("AlertManager");
        var alerts = go.AddComponent<AlertManager>();
        KitsAlerts(alerts);
        StoreAlerts(alerts);
        return go;
    }

    static IEnumerable<(string id, GameObject prefab)> SharedCanvases()
    {
        yield break;
    }
}
