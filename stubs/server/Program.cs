// Stand-in for the game's own server, run on its own: dotnet run --project stubs/server [--port N] (default 5080, 0 = any free port).
using System;

namespace GameServerStandIn;

public static class Program
{
    public static void Main(string[] args)
    {
        int i = Array.IndexOf(args, "--port"), port = i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : 5080;
        using var server = GameServer.Start(port);
        server.Log = Console.WriteLine;
        Console.WriteLine("Game server stand-in on http://" + server.Address + " (Ctrl+C stops it). Point the game at it with:");
        Console.WriteLine("GAME_HOST_MAP=" + server.HostMap);
        server.WaitForShutdown();
    }
}
