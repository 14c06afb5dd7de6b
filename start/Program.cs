// The start: runs the game headless against the stand-ins and the server stand-in (see README.md).
using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        using var server = GameServer.Start();
        // Set before any scene loads, so requests made from the first scene already see this host
        // map.
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", server.HostMap);
        Host.Configure(Path.Combine(Host.Root, "start", "data"));
        Debug.Log("Game server stand-in on " + server.Address);

        SceneManager.activeSceneChanged += (from, to) => Debug.Log("Scene: " + to.name);
        SceneManager.LoadScene("Intro");
        if (!Player.RunUntil(() => SceneManager.GetActiveScene().name == "Main", 60))
        {
            Debug.Log("Main was not reached.");
            return 1;
        }
        // The result is not checked: if the catalogue has not updated within the wait, the count
        // below may be 0 and Main still returns 0.
        Player.RunUntil(() => KitsManager.Instance.UpdatedSinceAppOpen, 30);
        Debug.Log("Kits in the catalogue: " + (KitsManager.Instance.Kits?.Length ?? 0));
        Debug.Log("Main reached.");
        return 0;
    }
}
