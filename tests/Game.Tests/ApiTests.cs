using System;
using System.Linq;
using UnityEngine.StandIn;
using UnityEngine;
using Xunit;

/// <summary>The game's API class against the server stand-in, through the host map.</summary>
public class ApiTests : GameTest, IClassFixture<ServerFixture>
{
    public ApiTests() => StartApp();

    [Fact]
    public void RegisterLoginAndReadTheAccount()
    {
        var picture = new Texture2D(8, 8);
        RegistrationResult registered = null;
        ServerFixture.Run(API.Register("Ana", "ana@example.com", "secret1", picture, r => registered = r));
        Assert.True(registered.imageUploaded);

        EmailLoginResult login = null;
        ServerFixture.Run(API.LoginWithEmail("ana@example.com", "secret1", r => login = r));
        APIBase.UserToken = login.id;

        UserData user = null;
        ServerFixture.Run(API.GetUserData(u => user = u));
        Assert.Equal("Ana", user.name);
        Assert.Equal("ana@example.com", user.email);
        Assert.False(string.IsNullOrEmpty(user.imageUrl));
    }

    [Fact]
    public void AWrongPasswordReachesTheErrorCallbackWithItsStatus()
    {
        APIError error = null;
        EmailLoginResult login = null;
        ServerFixture.Run(API.LoginWithEmail("test.user@example.com", "wrong", r => login = r, e => error = e));

        Assert.Null(login);
        Assert.Equal(401, error.statusCode);

        bool? sent = null;
        ServerFixture.Run(API.PostForgotPassword("nobody@example.com", r => sent = r, e => error = e));
        Assert.Null(sent);
        Assert.Equal(404, error.statusCode);
    }

    [Fact]
    public void ASecondFetchReturnsOnlyWhatChangedSinceItsTimestamp()
    {
        GetKitsData first = null, second = null;
        ServerFixture.Run(API.GetKitsList(0, (int)GameDifficulty.Normal, r => first = r));
        Assert.True(first.kits.Length >= 4);
        Assert.NotEmpty(first.categories);
        Assert.True(first.timestamp > 0);

        ServerFixture.Run(API.GetKitsList(first.timestamp, (int)GameDifficulty.Normal, r => second = r));
        Assert.Empty(second.kits);
        Assert.True(second.timestamp >= first.timestamp);
    }

    [Fact]
    public void TheApiTestPanelPingsPausesAndCountsTheQueue()
    {
        var panel = new GameObject("APITest").AddComponent<APITest>();
        panel.pauseLabel = new GameObject("pause").AddComponent<UnityEngine.UI.Text>();
        panel.logLabel = new GameObject("log").AddComponent<UnityEngine.UI.Text>();
        panel.queueCountLabel = new GameObject("queue").AddComponent<UnityEngine.UI.Text>();
        Player.Tick();
        Assert.Equal("RUNNING", panel.pauseLabel.text);
        Assert.Equal("QUEUE SIZE = 0", panel.queueCountLabel.text);

        panel.Ping();
        Assert.Equal("PING SENT!", panel.logLabel.text);
        Assert.True(Player.RunUntil(() => panel.logLabel.text == "PING RESULT = True", 10));
        panel.TogglePause();
        Player.Tick();
        Assert.Equal("PAUSED", panel.pauseLabel.text);

        string hosts = Environment.GetEnvironmentVariable("GAME_HOST_MAP");
        try
        {
            Environment.SetEnvironmentVariable("GAME_HOST_MAP", "*=127.0.0.1:9");
            panel.Ping();
            Assert.True(Player.RunUntil(() => panel.logLabel.text == "PING RESULT = False", 10));
            ServerFixture.Run(API.SendScore(1, 100, 0.5f, (int)GameDifficulty.Normal, new PerformanceData()));
            Player.Tick();
            Assert.Equal("QUEUE SIZE = 1", panel.queueCountLabel.text);
        }
        finally { Environment.SetEnvironmentVariable("GAME_HOST_MAP", hosts); }
    }
}
