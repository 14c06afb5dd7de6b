// The host's part for accounts, the season ranking and multiplayer: their managers and canvases.
using System.Collections.Generic;
using UnityEngine;

public static partial class Host
{
    static IEnumerable<GameObject> AccountManagers()
    {
        yield break;
    }

    static IEnumerable<(string id, GameObject prefab)> AccountCanvases()
    {
        yield break;
    }

    /// <summary>The settings canvas's account panel, called by its builder.</summary>
    static void SettingsAccountPanel(Transform settingsContent)
    {
    }

    /// <summary>The Game scene's multiplayer parts (header, positions), called by its builder.</summary>
    static void MultiplayerGameParts(Transform gameRoot, Component hud)
    {
    }

    public static void BuildSeasonRewards()
    {
    }
}
