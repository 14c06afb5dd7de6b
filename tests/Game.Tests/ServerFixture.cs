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
