using System;
using System.Collections;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>One server stand-in per test class, with the host map pointing the game at it.</summary>
public sealed class ServerFixture : IDisposable
{
    public readonly GameServer Server = GameServer.Start();

    public ServerFixture() => Environment.SetEnvironmentVariable("GAME_HOST_MAP", Server.HostMap);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", null);
        Server.Dispose();
    }

    /// <summary>Runs the step with every host, or the one named, pointed at a server that has stopped (every request to it
    /// fails), then points them back.</summary>
    public static void OutOfReach(Action step, string host = "*")
    {
        string map = Environment.GetEnvironmentVariable("GAME_HOST_MAP"), gone;
        using (var stopped = GameServer.Start()) gone = stopped.Address;
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", host == "*" ? "*=" + gone : map + "," + host + "=" + gone);
        try { step(); }
        finally { Environment.SetEnvironmentVariable("GAME_HOST_MAP", map); }
    }

    /// <summary>Runs a coroutine of the game on a behaviour of its own until it ends.</summary>
    public static void Run(IEnumerator routine, float timeout = 20)
    {
        var runner = new GameObject("runner").AddComponent<Runner>();
        bool done = false;
        runner.StartCoroutine(Wrap(routine, () => done = true));
        if (!Player.RunUntil(() => done, timeout)) throw new TimeoutException("coroutine did not end; " + string.Join("\n", Player.Exceptions));
    }

    static IEnumerator Wrap(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }

    class Runner : MonoBehaviour { }
}
