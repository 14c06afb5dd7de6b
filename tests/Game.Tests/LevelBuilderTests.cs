using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The level builder from Settings: picking a track, loading, moving, editing, playing, recording, settings and export.</summary>
public class LevelBuilderTests : GameTest, IClassFixture<ServerFixture>
{
    static Button Button(string name) => Object.FindObjectsOfType<Button>().First(b => b.name == name);
    static void Click(string name) => Button(name).OnPointerClick(new PointerEventData(EventSystem.current));
    static LBTrack Track => LBTrack.Instance;
    static bool Loading => AlertManager.Instance.OpenedAlerts.Any(a => a is AlertLoading);
    static Dictionary<(int, int, int), string> Tiles(IEnumerable<TileData> tiles) => tiles.GroupBy(t => (t.beat, t.position, t.column)).ToDictionary(g => g.Key, g => g.Last().color);
    static Dictionary<(int, int, int), string> Filled => Tiles(Track.Pads.Where(p => !p.IsEmpty).Select(p => p.CreateTileData()));

    static LevelData Served(string url)
    {
        var www = new WWW(url);
        Assert.True(Player.RunUntil(() => www.isDone, 10));
        return string.IsNullOrEmpty(www.error) ? JsonUtility.FromJson<LevelData>(www.text) : null;
    }

    /// <summary>Opens the builder as the settings' button does and picks the kit's row once the list is in.</summary>
    static void Open(int kit)
    {
        StartApp();
        Player.Run(2); // the start's bare Main menu finishes its show; only the builder's own errors count
        lock (Player.Exceptions) Player.Exceptions.Clear();
        var settings = new GameObject("Settings");
        settings.SetActive(false);
        settings.AddComponent<SettingsController>().restorePurchasesButton = new GameObject("Restore");
        settings.SetActive(true);
        settings.GetComponent<SettingsController>().ShowLevelBuilder();
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "LevelBuilder" && Object.FindObjectsOfType<LBTrackDownloaderRow>().Length == 4, 10), "the track list did not show");
        Pick(kit);
    }

    static void Pick(int kit)
    {
        Player.Tick(); // the rows set up their labels and buttons in Start
        var row = Object.FindObjectsOfType<LBTrackDownloaderRow>().First(r => r.kitData.id == kit);
        row.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(null));
        Assert.True(Player.RunUntil(() => LevelBuilder.Instance.kitData.id == kit && !Loading, 20), "the track did not load: " + string.Join("\n", Player.Exceptions));
        Player.Run(0.5f);
    }

    static Vector2 ScreenOf(Vector3 world)
    {
        var cam = Camera.main;
        var d = world - cam.transform.position;
        float h = cam.orthographicSize, aspect = (float)Screen.width / Screen.height;
        return new Vector2((d.x / (h * aspect) + 1) / 2 * Screen.width, (d.y / h + 1) / 2 * Screen.height);
    }

    static void Tap(LBPad pad)
    {
        var at = ScreenOf(pad.transform.position);
        Player.SetMouse(at, true); Player.Tick();
        Player.SetMouse(at, false); Player.Tick();
    }

    [Fact]
    public void TheBuilderOpensFromSettingsListsTheTracksAndBuildsThePickedTracksGridWithItsOlderLevel()
    {
        Open(1);
        var rows = Object.FindObjectsOfType<LBTrackDownloaderRow>();
        Assert.Contains(rows, r => r.kitNameLabel.text == "KIT NEON DRIVE" && r.inspirationLabel.text == "Ada Ray - Night Run");
        Assert.Equal(3, Object.FindObjectsOfType<Image>().Count(i => i.name.StartsWith("Separator")));

        // The mix of kit 1 (120 bpm) lasts 8.5 s: 17 beats of 8 lines of 4 pads.
        Assert.Equal(8.5f, LevelBuilder.Instance.audioClip.length, 2);
        Assert.Equal(17 * 8 * 4, Track.Pads.Count);
        Assert.Equal(17 * 8 * 4, Track.padsContainer.GetComponentsInChildren<LBPad>().Length);
        Assert.Equal("Beat 1", LBHeader.Instance.beatLabel.text);
        Assert.False(Object.FindObjectOfType<LBTrackDownloader>().GetComponent<CanvasGroup>().blocksRaycasts);

        // No level was exported for kit 1, so the older JSON storage's tiles colour the pads.
        var older = Served("https://storage.example/CreatorLevelsAudios/1.json");
        Assert.NotEmpty(older.tiles);
        Assert.Equal(Tiles(older.tiles), Filled);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheTrackMovesByDragBeatButtonsAndSliderAndATappedPadTakesAColourOrIsDeleted()
    {
        Open(4);
        var seek = LBTrackSeek.Instance.slider;
        float beat = 0.22f * 8, length = Track.TrackLength;
        Assert.Equal(Track.LineCount * 0.22f, length, 3);

        // Dragging down by half the screen (one world unit) moves the camera one unit up the track.
        var from = new Vector2(540, 1400);
        Player.SetMouse(from, true); Player.Tick();
        Player.SetMouse(from - new Vector2(0, 960), true); Player.Tick(); Player.Tick();
        Player.SetMouse(from - new Vector2(0, 960), false); Player.Run(0.2f);
        Assert.Equal(1f, Track.CameraOffset, 3);
        Assert.Equal(1f / length, seek.value, 3);
        Assert.Equal("Beat 2", LBHeader.Instance.beatLabel.text);

        Click("Forward"); Player.Run(0.5f);
        Assert.Equal(2 * beat, Track.CameraOffset, 3);
        Assert.Equal(2 * beat / length, seek.value, 3);
        Assert.Equal("Beat 3", LBHeader.Instance.beatLabel.text);
        Click("Backward"); Player.Run(0.5f);
        Assert.Equal(beat, Track.CameraOffset, 3);

        seek.value = 0.5f; Player.Tick();
        Assert.Equal(length / 2, Track.CameraOffset, 3);

        // A tap on a pad opens the selector over it; its buttons colour or empty the pad.
        var pad = Track.GetPad(Track.LineCount / 2 + 1, 2);
        Assert.True(pad.IsEmpty);
        Tap(pad);
        Assert.True(pad.IsBlinking);
        Click("Pink");
        Assert.False(pad.IsBlinking);
        Assert.False(pad.IsEmpty);
        Assert.Equal("pink", pad.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("pink", pad.CreateTileData().color);
        Tap(pad);
        Click("Delete");
        Assert.True(pad.IsEmpty);
        Assert.Equal("empty", pad.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Empty(Player.Exceptions);
    }
}
