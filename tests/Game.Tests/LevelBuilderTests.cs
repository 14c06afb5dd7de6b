using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The level builder, opened from Settings, against the server stand-in.</summary>
public class LevelBuilderTests : GameTest, IClassFixture<ServerFixture>
{
    /// <summary>
    /// Searches every Button under the LBControls object's parent, inactive ones included, so a
    /// hidden Play or Pause can still be found; First throws when no button has the name.
    /// </summary>
    static Button Button(string name) => Object.FindObjectOfType<LBControls>().transform.parent.GetComponentsInChildren<Button>(true).First(b => b.name == name);
    /// <summary>
    /// Invokes the click handler directly, so the result does not depend on where the button sits
    /// on screen.
    /// </summary>
    static void Click(string name) => Button(name).OnPointerClick(new PointerEventData(EventSystem.current));
    static LBTrack Track => LBTrack.Instance;
    /// <summary>
    /// Returns the first child of the named transform, not the transform itself; the tests read its
    /// pivot to tell whether a panel has slid in or out.
    /// </summary>
    static RectTransform FindRect(string name) => Object.FindObjectsOfType<RectTransform>().First(r => r.name == name).GetChild(0) as RectTransform;
    /// <summary>
    /// True while any open alert is an AlertLoading.
    /// </summary>
    static bool Loading => AlertManager.Instance.OpenedAlerts.Any(a => a is AlertLoading);
    /// <summary>
    /// Later tiles win on a shared key: tiles at (2,0,0) coloured blue and then pink give one
    /// entry, pink. Assert.Equal compares these dictionaries regardless of order.
    /// </summary>
    static Dictionary<(int, int, int), string> Tiles(IEnumerable<TileData> tiles) => tiles.GroupBy(t => (t.beat, t.position, t.column)).ToDictionary(g => g.Key, g => g.Last().color);
    /// <summary>
    /// Builds the same map from the tile data of every non-empty pad, so the grid can be compared
    /// with a served or exported level.
    /// </summary>
    static Dictionary<(int, int, int), string> Filled => Tiles(Track.Pads.Where(p => !p.IsEmpty).Select(p => p.CreateTileData()));

    /// <summary>
    /// Fails the test when the download has not finished within 10 seconds or reports an error.
    /// </summary>
    static byte[] Served(string url)
    {
        var www = new WWW(url);
        Assert.True(Player.RunUntil(() => www.isDone, 10) && string.IsNullOrEmpty(www.error), www.error);
        return www.bytes;
    }

    /// <summary>Opens the builder as the settings' button does and picks the kit's row once the list is in.</summary>
    static void Open(int kit)
    {
        StartAtMenu();
        SettingsCanvas.Instance.Present();
        Player.Tick();
        Tap(SettingsCanvas.Instance, "ShowLevelBuilder");
        // Requires exactly four rows, so the list is complete before Pick searches it.
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "LevelBuilder" && Object.FindObjectsOfType<LBTrackDownloaderRow>().Length == 4, 10), "the track list did not show");
        Pick(kit);
    }

    static void Pick(int kit)
    {
        Player.Tick(); // the rows set up their labels and buttons in Start
        // First throws when no row carries that kit id.
        var row = Object.FindObjectsOfType<LBTrackDownloaderRow>().First(r => r.kitData.id == kit);
        row.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(null));
        // Waits for the builder to hold the picked kit, not just for any load to end.
        Assert.True(Player.RunUntil(() => LevelBuilder.Instance.kitData.id == kit && !Loading, 20), "the track did not load");
        // The older storage is asked with no loading shown: its level may come a moment later.
        Player.RunUntil(() => Filled.Count > 0, 1);
        Player.Run(0.5f);
    }

    static void Tap(LBPad pad)
    {
        var d = pad.transform.position - Camera.main.transform.position;
        // With an orthographic size of 1 the screen spans 2 world units in height and 2·w/h in
        // width. On a 1080×1920 screen, a pad straight in front of the camera maps to (540, 960),
        // and d.y = 1 maps to the top edge at 1920.
        var at = new Vector2((d.x / (float)Screen.width * Screen.height + 1) / 2 * Screen.width, (d.y + 1) / 2 * Screen.height); // orthographic size 1
        // Press and release happen on separate frames, so a down and then an up are seen, as with
        // a real tap.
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
        // 8.5 s at 120 bpm is 8.5 / 0.5 = 17 beats, and 17 × 8 × 4 = 544 pads. The next line
        // checks that the scene holds as many pads as the list does.
        Assert.Equal(17 * 8 * 4, Track.Pads.Count);
        Assert.Equal(17 * 8 * 4, Track.padsContainer.GetComponentsInChildren<LBPad>().Length);
        Assert.False(Object.FindObjectOfType<LBTrackDownloader>().GetComponent<CanvasGroup>().blocksRaycasts);

        // No level was exported for kit 1, so the older JSON storage's tiles colour the pads.
        var older = JsonUtility.FromJson<LevelData>(System.Text.Encoding.UTF8.GetString(Served("https://storage.example/CreatorLevelsAudios/1.json")));
        Assert.Equal(32, Filled.Count);
        Assert.Equal(Tiles(older.tiles), Filled);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheTrackMovesByDragBeatButtonsAndSliderAndATappedPadTakesAColourOrIsDeleted()
    {
        Player.ScreenHeight = 2340; // taller than the canvas's reference: the track is scaled down
        Open(4);
        var seek = LBTrackSeek.Instance.slider;
        float scale = Track.ScreenScale, beat = 0.22f * 8 * scale, length = Track.TrackLength;
        // 1080 / (2340 × 0.5625) = 1080 / 1316.25 ≈ 0.8205.
        Assert.Equal(1080 / (2340 * 0.5625f), scale, 3);
        Assert.Equal(Track.LineCount * 0.22f * scale, length, 3);

        // Dragging down by 960 pixels moves the camera as far up the track.
        float drag = 2 * 960f / 2340;
        // The screen is 2 world units tall, so a 960-pixel drag is 2 × 960 / 2340 ≈ 0.8205 world
        // units.
        var from = new Vector2(540, 1400);
        Player.SetMouse(from, true); Player.Tick();
        // Two ticks let the move be seen before the release.
        Player.SetMouse(from - new Vector2(0, 960), true); Player.Tick(); Player.Tick();
        Player.SetMouse(from - new Vector2(0, 960), false); Player.Run(0.2f);
        Assert.Equal(drag, Track.CameraOffset, 3);
        // The slider holds the offset as a fraction of the track length.
        Assert.Equal(drag / length, seek.value, 3);
        Assert.Equal("Beat 2", LBHeader.Instance.beatLabel.text);

        Click("Forward"); Player.Run(0.5f);
        // Forward lands exactly on two beats and Backward on one, even though the drag left the
        // offset at about 0.57 of a beat (0.8205 / 1.444).
        Assert.Equal(2 * beat, Track.CameraOffset, 3);
        Assert.Equal(2 * beat / length, seek.value, 3);
        Assert.Equal("Beat 3", LBHeader.Instance.beatLabel.text);
        Click("Backward"); Player.Run(0.5f);
        Assert.Equal(beat, Track.CameraOffset, 3);
        Assert.Equal("Beat 2", LBHeader.Instance.beatLabel.text);

        // Setting the slider value directly moves the camera on the next tick.
        seek.value = 0.5f; Player.Tick();
        Assert.Equal(length / 2, Track.CameraOffset, 3);

        // A tap on a pad opens the selector over it; its buttons colour or empty the pad.
        var pad = Track.GetPad(Track.LineCount / 2 + 1, 2);
        Assert.True(pad.IsEmpty);
        Tap(pad);
        // Blinking marks the pad the selector is open over.
        Assert.True(pad.IsBlinking);
        Click("Pink");
        Assert.False(pad.IsBlinking || pad.IsEmpty);
        Assert.Equal("pink", pad.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("pink", pad.CreateTileData().color);
        Tap(pad);
        Click("Delete");
        Assert.True(pad.IsEmpty);
        Assert.Equal("empty", pad.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ThePreviewPlaysAndPausesWithPadSoundsOnlyWhileEnabled()
    {
        Open(1);
        var builder = LevelBuilder.Instance;
        var (tap, music, seek) = (builder.tapSource, builder.GetComponent<AudioSource>(), LBTrackSeek.Instance.slider);
        var header = (RectTransform)LBHeader.Instance.transform;
        Click("Play");
        Assert.True(builder.IsPlaying && music.isPlaying);
        Assert.True(Button("Pause").gameObject.activeSelf && !Button("Play").gameObject.activeSelf);
        // Seeking and recording are locked while the preview plays.
        Assert.False(Button("Record").interactable || Button("Forward").interactable || seek.interactable);
        // Kit 1's first pads are on beat 2 (0.5 s in): the tap sounds as they pass, and the track follows the music.
        Assert.True(Player.RunUntil(() => tap.isPlaying, 1.5f), "no pad sound");
        Player.Run(1);
        // The header stands at 190 while playing and returns to 40 once paused.
        Assert.Equal(190, header.anchoredPosition.y, 1);
        // After at least one second of the 8.5 s clip, the range allows between 1 and 2.5 seconds
        // played.
        Assert.InRange(seek.value, 1 / 8.5f, 2.5f / 8.5f);
        Assert.Equal(seek.value, Track.TrackTime, 3);

        Click("Pause");
        Player.Run(0.5f);
        Assert.False(builder.IsPlaying || music.isPlaying);
        Assert.True(Button("Record").interactable && Button("Forward").interactable && seek.interactable);
        Assert.Equal(40, header.anchoredPosition.y, 1);

        // Playing again starts over, and the first pads sound again.
        Click("Play");
        Assert.True(Player.RunUntil(() => tap.isPlaying, 1), "no pad sound on the second play");
        Click("Pause");
        Player.Run(0.5f);
        LBSettings.Instance.padEffectsToggle.isOn = false;
        Click("Play");
        // Waits the full three seconds; a pad sound in that time fails the test.
        Assert.False(Player.RunUntil(() => tap.isPlaying, 3), "a pad sounded with pad effects off");
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void RecordingSetsPadsFromTheColumnKeysAndButtonsLessTheSettingsDelay()
    {
        Open(4);
        var seek = LBTrackSeek.Instance.slider;
        var panel = FindRect("RecordPanel");
        // The third column's key; the pad it sets is expected in column 2.
        var key = Host.ColumnKeys[2];
        // The slider is in milliseconds: 100 means 0.1 s, as LineHeard subtracts.
        LBSettings.Instance.delaySlider.value = 100;
        // Without recording, a key press sets nothing.
        Player.SetKey(key, true); Player.Tick(); Player.SetKey(key, false); Player.Tick();
        Assert.Empty(Filled);

        Click("Record");
        Player.Run(1);
        Assert.True(LevelBuilder.Instance.IsRecording && LevelBuilder.Instance.IsPlaying);
        Assert.Equal(0, panel.pivot.y, 2);
        Assert.Equal(1, FindRect("TrackSeek").pivot.y, 2);
        Assert.False(Button("Play").gameObject.activeInHierarchy);

        // A line of kit 4 (90 bpm) lasts 1/12 s; the pad lands on the line heard 100 ms before the press.
        int LineHeard() => Mathf.RoundToInt((seek.value * LevelBuilder.Instance.audioClip.length - 0.1f) * 12);
        Player.SetKey(key, true); Player.Tick();
        int keyLine = LineHeard();
        Player.SetKey(key, false); Player.Run(0.5f);
        var button = panel.GetComponentsInChildren<LBRecordButton>()[0];
        button.OnPointerDown(null);
        int buttonLine = LineHeard();
        // A held record button is drawn at half alpha.
        Assert.Equal(0.5f, button.GetComponentInChildren<Image>().color.a);
        button.OnPointerUp(null);
        // Ordering by column and reversing puts column 2 before column 0. Exactly these two pads
        // must be filled for the sequences to match.
        Assert.Equal(new[] { (keyLine, 2), (buttonLine, 0) }, Track.Pads.Where(p => !p.IsEmpty).Select(p => (p.line, p.column)).OrderBy(p => p.column).Reverse());

        Click("StopRecording");
        Player.Run(0.5f);
        Assert.False(LevelBuilder.Instance.IsRecording || LevelBuilder.Instance.IsPlaying);
        Assert.Equal(1, panel.pivot.y, 2);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void SettingsKeepTheDelayAndPadEffectsAndClearAllPadsOrChangeTheMusic()
    {
        Open(1);
        var settings = LBSettings.Instance;
        Click("Settings");
        Player.Run(0.5f);
        Assert.Equal(Vector3.one, settings.window.localScale);
        settings.delaySlider.value = 120;
        settings.padEffectsToggle.isOn = false;
        Assert.Equal("120ms", settings.delayLabel.text);
        // The 120 ms from the slider is stored in seconds under lb_delay.
        Assert.Equal(0.12f, UserPreferences.GetFloat("lb_delay"), 3);
        Assert.True(UserPreferences.GetBool("lb_pad_effects_disabled"));
        // The delay comes from the preferences even where PlayerPrefs holds the key.
        PlayerPrefs.SetFloat("lb_delay", 0.3f);
        Assert.Equal(0.12f, LBSettings.Delay, 3);

        // Clearing asks first; cancelling keeps the pads.
        Click("ClearPads");
        // The newest alert is the confirmation the click just opened.
        var ask = (AlertCancelable)AlertManager.Instance.OpenedAlerts.Last();
        Assert.Equal("Remover todos os pads?", ask.titleLabel.text);
        // Closing counts as cancelling, so the pads stay.
        ask.OnButtonClose();
        Assert.NotEmpty(Filled);
        Click("ClearPads");
        ((AlertCancelable)AlertManager.Instance.OpenedAlerts.Last()).OnButtonSuccess();
        Assert.Empty(Filled);
        Player.Run(0.5f);
        // A scale of zero means the settings window has closed.
        Assert.Equal(Vector3.zero, settings.window.localScale);

        // Changing the music reopens the track list; another track rebuilds the grid for its length.
        Track.SetPad(3, 1, Pad.Style.Green);
        Click("Settings");
        Click("ChangeMusic");
        ((AlertCancelable)AlertManager.Instance.OpenedAlerts.Last()).OnButtonSuccess();
        Assert.Empty(Filled);
        Player.Run(0.5f);
        Assert.True(Object.FindObjectOfType<LBTrackDownloader>().GetComponent<CanvasGroup>().blocksRaycasts);
        Pick(3);
        // 32 pads per beat (8 lines × 4 columns). For example, a 10 s clip at 140 bpm lasts 10 /
        // 0.4286 ≈ 23.3 beats, rounded up to 24, giving 768 pads.
        Assert.Equal(Mathf.CeilToInt(LevelBuilder.Instance.audioClip.length / (60 / 140f)) * 32, Track.Pads.Count);

        // A new scene loads the stored settings.
        SceneManager.LoadScene("LevelBuilder");
        // The new scene reads back the stored delay and pad effects, not defaults.
        Player.Run(0.5f);
        Assert.Equal(120, LBSettings.Instance.delaySlider.value);
        Assert.False(LBSettings.Instance.padEffectsToggle.isOn);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void AnExportedLevelIsUploadedWithTheTrackAudioAndFoundByTheNextLoad()
    {
        Open(2);
        Track.ClearPads();
        Track.SetPad(8, 0, Pad.Style.Orange);
        Track.SetPad(13, 3, Pad.Style.Green);
        Track.SetPad(40, 1, Pad.Style.Blue);
        // Snapshot of the grid, compared with the zip and with the reloaded grid.
        var made = Filled;

        // With the S3 host out of reach the upload fails and says so.
        ServerFixture.OutOfReach(() =>
        {
            Click("Settings");
            Click("Export");
            // The loading alert ends even when the upload fails.
            Assert.True(Player.RunUntil(() => !Loading, 10), "the failed upload did not end");
        }, "example-bucket.s3.amazonaws.com");
        var failed = (AlertMessage)AlertManager.Instance.OpenedAlerts.Last();
        Assert.Equal("Erro ao enviar", failed.titleLabel.text);
        failed.OnButtonClose();

        Click("Settings");
        Click("Export");
        // Loading shows on the click frame, before any tick.
        Assert.True(Loading);
        Assert.True(Player.RunUntil(() => !Loading, 10), "the upload did not end");
        var sent = Assert.IsType<AlertMessage>(AlertManager.Instance.OpenedAlerts.Last());
        Assert.Equal("Kit enviado", sent.titleLabel.text);

        // storage.example serves the uploaded zip: the level from the pads beside the track's two layers.
        using (var zip = new ZipArchive(new MemoryStream(Served("https://storage.example/LevelBuilder/2.zip"))))
        {
            // Names are sorted so the entries' order in the zip does not matter.
            Assert.Equal(new[] { "back.mp3", "front.mp3", "level.json" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
            var level = JsonUtility.FromJson<LevelData>(new StreamReader(zip.GetEntry("level.json").Open()).ReadToEnd());
            Assert.Equal(100, level.bpm);
            Assert.Equal(made, Tiles(level.tiles));
            Assert.Equal(new[] { (2, 0, "orange"), (2, 5, "green"), (6, 0, "blue") }, level.tiles.Select(t => (t.beat, t.position, t.color)).OrderBy(t => t));
        }

        // Picking the track again loads the exported level.
        sent.OnButtonClose();
        Click("Settings");
        Click("ChangeMusic");
        ((AlertCancelable)AlertManager.Instance.OpenedAlerts.Last()).OnButtonSuccess();
        Pick(2);
        // After the export, picking kit 2 restores the exported pads rather than the older JSON
        // level.
        Assert.Equal(made, Filled);
        Assert.Empty(Player.Exceptions);
    }
}
