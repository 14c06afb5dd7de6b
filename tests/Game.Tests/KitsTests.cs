using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.SceneManagement;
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
        // ServerFixture.Run drives the download to its end before returning, so done and progress
        // already hold their final values on the next line.
        ServerFixture.Run(KitsManager.Instance.DownloadKit(kit, progress: p => progress = p, onDone: ok => done = ok));

        Assert.True(done);
        Assert.Equal(1f, progress);
        Assert.True(kit.IsDownloaded);
        var level = kit.LoadLevelData();
        Assert.NotEmpty(level.tiles);
        // A tile's time is 60 / bpm seconds per beat times its offset from the first beat, counted
        // in beats plus eighths: beat 1 at position 0 is time 0.
        Assert.Equal(60f / level.bpm * (level.tiles[1].beat - 1 + level.tiles[1].position / 8f), level.tiles[1].time, 3);

        // Its music in stereo, sound in the first half and silence in the second: the preview's waveform spans the whole song.
        kit.UnloadAssetBundle();
        using (var zip = ZipFile.Open(kit.AssetBundlePath, ZipArchiveMode.Update))
            foreach (var name in new[] { "back", "front" })
            {
                zip.GetEntry(name).Delete();
                using var w = new BinaryWriter(zip.CreateEntry(name).Open());
                // The header describes 16-bit stereo PCM at 22050 Hz: 4 bytes per frame, 4 × 22050
                // bytes per second and 4 × 22050 bytes of data, which is one second; the RIFF size
                // is 36 plus the data size.
                w.Write("RIFF"u8); w.Write(36 + 4 * 22050); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)2);
                w.Write(22050); w.Write(4 * 22050); w.Write((short)4); w.Write((short)16); w.Write("data"u8); w.Write(4 * 22050);
                // 2 × 22050 samples make 22050 stereo frames; the first 22050 samples, half the
                // second, hold a constant level and the rest are silent.
                for (int i = 0; i < 2 * 22050; i++) w.Write((short)(i < 22050 ? 16000 : 0));
            }
        MainManager.Instance.CurrentKit = kit;
        var wave = MusicPreviewCanvas.Instance.clipPreview;
        MusicPreviewCanvas.Instance.Present();
        Assert.True(Player.RunUntil(() => wave.frontSource.clip != null, 10), "the preview did not load");
        Player.Tick();
        var texture = wave.background.sprite.texture;
        int step = wave.columnWidth + wave.columnSpacing;
        // Counts the visible pixels in the first pixel column of waveform column number column,
        // each column starting every columnWidth + columnSpacing pixels.
        int Bar(int column) => Enumerable.Range(0, texture.height).Count(y => texture.GetPixel(step * column, y).a > 0);
        // The first column is full height and the last column, in the silent half, is 4 pixels
        // tall, so the waveform covers the whole song up to its end.
        Assert.Equal((texture.height, 4), (Bar(0), Bar(texture.width / step - 1)));
    }

    [Fact]
    public void AScoreSentOfflineWaitsInTheQueueAndIsSentWhenTheServerAnswers()
    {
        EmailLoginResult login = null;
        ServerFixture.Run(API.LoginWithEmail("test.user@example.com", "YOUR_PASSWORD", r => login = r));
        // The login's id becomes the token the score requests are sent with.
        APIBase.UserToken = login.id;

        // Sent while the server cannot be reached, the score is not lost but stays as the only
        // request in the queue.
        ServerFixture.OutOfReach(() => ServerFixture.Run(API.SendScore(4, 2999, 0.9f, (int)GameDifficulty.Normal, new PerformanceData())));
        Assert.Single(APIRequestsController.Instance.Requests);

        // While the queue is paused, 11 seconds of play send nothing and the request stays queued.
        APIRequestsController.Instance.isPaused = true;
        Player.Run(11);
        Assert.Single(APIRequestsController.Instance.Requests);

        APIRequestsController.Instance.isPaused = false;
        Assert.True(Player.RunUntil(() => APIRequestsController.Instance.Requests.Count == 0, 30));
        RankingData ranking = null;
        ServerFixture.Run(API.GetGlobalRanking(4, (int)GameDifficulty.Normal, r => ranking = r));
        // The ranking shows the queued score once the queue has drained, proving it reached the
        // server.
        Assert.Equal(2999, ranking.userScore.score.score);
    }

    static Kit KitOf(int id) => KitsManager.Instance.Kits.First(k => k.Id == id);

    /// <summary>
    /// Has the shape of the catalogue cache kept under "kits_manager_data", a list of kits and a
    /// timestamp, so the test can write an older cache of its own.
    /// </summary>
    [Serializable] class CachedKits { public Kit[] kits; public long timestamp; }

    [Fact]
    public void ScoresReachTheCatalogueOfTheChosenDifficultyAndKitsReleasedSinceAreMarkedNew()
    {
        EmailLoginResult login = null;
        ServerFixture.Run(API.LoginWithEmail("test.user@example.com", "YOUR_PASSWORD", r => login = r));
        APIBase.UserToken = login.id;
        // One score at Normal for kit 1 and one at Hard for kit 3, so each difficulty's catalogue
        // has a different king.
        ServerFixture.Run(API.SendScore(1, 99999, 0.9f, (int)GameDifficulty.Normal, new PerformanceData()));
        ServerFixture.Run(API.SendScore(3, 88888, 0.8f, (int)GameDifficulty.Hard, new PerformanceData()));

        bool? updated = null;
        KitsManager.Instance.UpdateKits(ok => updated = ok);
        Assert.True(Player.RunUntil(() => updated != null, 10) && updated.Value, "the catalogue was not updated");
        Assert.Equal(("Test User", 99999), (KitOf(1).KingName, KitOf(1).KingScore));
        Assert.Equal((99999, 0.9f), (KitOf(1).HighestScore, KitOf(1).BestPerfectRatio));
        Assert.NotEqual("Test User", KitOf(3).KingName);

        // Changing the difficulty refetches the catalogue, so kit 3's king and score become the
        // Hard ones and kit 1's Normal king goes.
        MainManager.Instance.Difficulty = GameDifficulty.Hard;
        Assert.True(Player.RunUntil(() => KitOf(3).KingName == "Test User", 10), "the Hard scores were not fetched");
        Assert.Equal(88888, KitOf(3).KingScore);
        Assert.NotEqual("Test User", KitOf(1).KingName);
        Assert.False(KitsManager.Instance.HasNewKits);

        // The cache as it was before kit 2 came out: after a restart kit 2 is new.
        Persistor.Persist("kits_manager_data", new CachedKits { kits = KitsManager.Instance.Kits.Where(k => k.Id != 2).ToArray(), timestamp = 1 });
        UserPreferences.Save();
        NewLaunch();
        StartApp();
        Assert.True(Player.RunUntil(() => KitsManager.Instance.UpdatedSinceAppOpen, 20));
        Assert.True(KitsManager.Instance.HasNewKits);
        Assert.Equal(new[] { 2 }, KitsManager.Instance.Kits.Where(k => k.IsNew).Select(k => k.Id));
    }

    [Fact]
    public void AKitNotOnDiskIsDownloadedBehindTheLoadingAlertBeforeItsLevelOpens()
    {
        var kit = KitOf(3);
        MainManager.Instance.CurrentKit = kit;
        // Loading a level for a kit not on disk first opens the loading alert as the one open
        // alert, downloads the kit, and only then opens the Level scene.
        MainManager.Instance.GetKitAndLoadLevel("Level");
        Assert.IsType<AlertLoading>(Assert.Single(AlertManager.Instance.OpenedAlerts));
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "Level", 10), "the level was not opened");
        Assert.True(kit.IsDownloaded);

        SceneNavigation.Pop();
        AtMenu();
        // Without a server the download fails: a single Download failed message replaces the
        // loading alert and the app stays on Main.
        ServerFixture.OutOfReach(() =>
        {
            MainManager.Instance.CurrentKit = KitOf(4);
            MainManager.Instance.GetKitAndLoadLevel("Level");
            Assert.True(Player.RunUntil(() => AlertManager.Instance.OpenedAlerts.FirstOrDefault() is AlertMessage, 10), "no failure message");
            Assert.Equal("Download failed", ((AlertMessage)AlertManager.Instance.OpenedAlerts[0]).titleLabel.text);
            Assert.Single(AlertManager.Instance.OpenedAlerts);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
        });
    }
}
