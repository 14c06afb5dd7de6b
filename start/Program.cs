// The start: runs the game headless against the stand-ins (see README.md).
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
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", server.HostMap);
        Host.Configure(Path.Combine(Host.Root, "start", "data"));
        Debug.Log("Game server stand-in on " + server.Address);
        return 0;
    }
}
