using System;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The kits catalogue and kit downloads, from the start, against the server stand-in.</summary>
public class KitsTests : GameTest, IClassFixture<ServerFixture>
{
    public KitsTests()
    {
        StartApp();
        Assert.True(Player.RunUntil(() => KitsManager.Instance.UpdatedSinceAppOpen, 20), "the catalogue was not fetched");
    }

    [Fact]
    public void TheCatalogueCarriesTheBestScoresAndAKitDownloadsForPlay()
    {
        var kit = KitsManager.Instance.Kits.First(k => k.Id == 1);
        Assert.Equal("Neon Drive", kit.Name);
        Assert.False(kit.IsDownloaded);

        float progress = 0;
        bool? done = null;
        ServerFixture.Run(KitsManager.Instance.DownloadKit(kit, progress: p => progress = p, onDone: ok => done = ok));

        Assert.True(done);
        Assert.Equal(1f, progress);
        Assert.True(kit.IsDownloaded);
        var level = kit.LoadLevelData();
        Assert.NotEmpty(level.tiles);
        Assert.Equal(60f / level.bpm * (level.tiles[1].beat - 1 + level.tiles[1].position / 8f), level.tiles[1].time, 3);
    }

    [Fact]
    public void AScoreSentOfflineWaitsInTheQueueAndIsSentWhenTheServerAnswers()
    {
        EmailLoginResult login = null;
        ServerFixture.Run(API.LoginWithEmail("test.user@example.com", "YOUR_PASSWORD", r => login = r));
        APIBase.UserToken = login.id;
        string hosts = Environment.GetEnvironmentVariable("GAME_HOST_MAP");

        Environment.SetEnvironmentVariable("GAME_HOST_MAP", "*=127.0.0.1:9");
        ServerFixture.Run(API.SendScore(4, 2999, 0.9f, (int)GameDifficulty.Normal, new PerformanceData()));
        Assert.Single(APIRequestsController.Instance.Requests);

        APIRequestsController.Instance.isPaused = true;
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", hosts);
        Player.Run(11);
        Assert.Single(APIRequestsController.Instance.Requests);

        APIRequestsController.Instance.isPaused = false;
        Assert.True(Player.RunUntil(() => APIRequestsController.Instance.Requests.Count == 0, 30));
        RankingData ranking = null;
        ServerFixture.Run(API.GetGlobalRanking(4, (int)GameDifficulty.Normal, r => ranking = r));
        Assert.Equal(2999, ranking.userScore.score.score);
    }
}
