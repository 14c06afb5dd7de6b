using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using UnityEngine.StandIn;
using UnityEngine;
using Xunit;

/// <summary>The game's API class against the server stand-in, through the host map.</summary>
public class ApiTests : GameTest, IClassFixture<ServerFixture>
{
    public ApiTests() => StartApp();

    [Fact]
    public void TheApiTestPanelPingsPausesAndCountsTheQueue()
    {
        var panel = new GameObject("APITest").AddComponent<APITest>();
        panel.pauseLabel = new GameObject("pause").AddComponent<UnityEngine.UI.Text>();
        panel.logLabel = new GameObject("log").AddComponent<UnityEngine.UI.Text>();
        panel.queueCountLabel = new GameObject("queue").AddComponent<UnityEngine.UI.Text>();
        // The panel writes its labels during a frame, so one tick is needed before they can be
        // read.
        Player.Tick();
        Assert.Equal("RUNNING", panel.pauseLabel.text);
        Assert.Equal("QUEUE SIZE = 0", panel.queueCountLabel.text);

        panel.Ping();
        Assert.Equal("PING SENT!", panel.logLabel.text);
        // The ping's result comes back some frames later; RunUntil waits up to 10 s for it.
        Assert.True(Player.RunUntil(() => panel.logLabel.text == "PING RESULT = True", 10));
        panel.TogglePause();
        Player.Tick();
        Assert.Equal("PAUSED", panel.pauseLabel.text);

        ServerFixture.OutOfReach(() =>
        {
            panel.Ping();
            Assert.True(Player.RunUntil(() => panel.logLabel.text == "PING RESULT = False", 10));
            ServerFixture.Run(API.SendScore(1, 100, 0.5f, (int)GameDifficulty.Normal, new PerformanceData()));
            Player.Tick();
            Assert.Equal("QUEUE SIZE = 1", panel.queueCountLabel.text);
        });

        // Behind a proxy answering with an HTML error page, a call's error is called and the score is queued too.
        using var proxy = WebApplication.Create();
        // Port 0 lets the system pick a free port, and the address is read back once the proxy has
        // started.
        proxy.Urls.Add("http://127.0.0.1:0");
        proxy.Run(c => { c.Response.StatusCode = 502; return c.Response.WriteAsync("<html><body>502 Bad Gateway</body></html>"); });
        proxy.Start();
        string map = Environment.GetEnvironmentVariable("GAME_HOST_MAP");
        // The earlier host map is saved first and restored right after the two calls, so only
        // these two calls reach the proxy.
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", "*=" + new Uri(proxy.Urls.First()).Authority);
        bool failed = false;
        ServerFixture.Run(API.GetUserData(error: _ => failed = true));
        ServerFixture.Run(API.SendScore(1, 100, 0.5f, (int)GameDifficulty.Normal, new PerformanceData()));
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", map);
        Player.Tick();
        Assert.True(failed);
        // The queue holds two scores: one sent while the server was out of reach, and one answered
        // by the 502 page.
        Assert.Equal("QUEUE SIZE = 2", panel.queueCountLabel.text);
    }
}
