// The host's part for the main menu and the kits screens: the Main scene, its canvases and managers.
using System.Collections.Generic;
using UnityEngine;

public static partial class Host
{
    static IEnumerable<GameObject> KitsManagers()
    {
        yield break;
    }

    static IEnumerable<(string id, GameObject prefab)> KitsCanvases()
    {
        yield break;
    }

    static void KitsAlerts(AlertManager alerts)
    {
    }

    public static void BuildMain()
    {
        SceneAlerts();
        var menu = Canvas<MainMenuCanvas>(new GameObject("MainMenuCanvas"));
        menu.isInitialCanvas = true;
        menu.buttons = new AnimatedButton[0];
        menu.itemsToAnimate = new RectTransform[0];
        PrepareForLevelParts(menu.transform);
    }
}
