// The host's part for the level builder: its scene as the editor would hold it.
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>The LevelBuilder scene: camera, track with its pad prefab, the editor's canvas and its buttons wired as in the scene file.</summary>
    public static void BuildLevelBuilder()
    {
        // Each scene makes its own AlertManager before building anything else.
        SceneAlerts();
        var root = new GameObject("LevelBuilder", typeof(RectTransform)).transform;
        // The root stays inactive until the end, so no component under it runs Awake before its
        // references are assigned.
        root.gameObject.SetActive(false);
        // The MainCamera tag lets Camera.main find this camera. Orthographic size 1 makes the view
        // two world units tall.
        With(Ui<Camera>(root, "Main Camera"), c => { c.orthographic = true; c.orthographicSize = 1; c.gameObject.tag = "MainCamera"; });
        var builder = Ui<LevelBuilder>(root, "LevelBuilder");
        // The scene keeps a placeholder track (bpm 0: no grid) until one is downloaded, and a tap sound: silent placeholders.
        builder.kitData = new KitData();
        builder.audioClip = Player.AudioAsset("placeholder", SilentWav(1));
        // playOnAwake is off, so the 0.2 second silent tap plays only when asked.
        builder.tapSource = With(Ui<AudioSource>(builder, "TapSource"), s => { s.playOnAwake = false; s.clip = Player.AudioAsset("tap", SilentWav(0.2f)); });
        builder.trackContainer = Go(root, "TrackContainer").transform;

        var track = Ui<LBTrack>(builder.trackContainer, "Track");
        track.padsContainer = Go(track, "Pads").transform;
        track.beatSeparatorPrefab = Once("BeatSeparator", () => Prefab("BeatSeparator", typeof(SpriteRenderer)));
        track.emptyPadPrefab = Once("LBPad", () =>
        {
            var pad = Prefab("LBPad", typeof(SpriteRenderer), typeof(BoxCollider2D)).AddComponent<LBPad>();
            // The pad starts out showing the same sprite that is kept as its empty sprite, and the
            // four colour sprites are held aside.
            pad.GetComponent<SpriteRenderer>().sprite = pad.emptySprite = Blank("empty", 20);
            pad.blueSprite = Blank("blue", 20); pad.greenSprite = Blank("green", 20); pad.orangeSprite = Blank("orange", 20); pad.pinkSprite = Blank("pink", 20);
            // The 0.2 by 0.2 collider, in the pad's local units, gives 2D physics queries an area
            // to hit.
            pad.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
            // The blink renderer starts disabled and is handed over by field name through Set.
            Set(pad, "blinkSprite", With(Ui<SpriteRenderer>(pad, "Blink"), b => b.enabled = false));
            return pad.gameObject;
        });

        var ui = Canvas<CanvasScaler>(Go(root, "Canvas"));
        ui.referenceResolution = new Vector2(1080, 1920);
        // This local helper wires the named button's click to method on target.
        Button Btn(Component parent, string name, Component target, string method) => OnEvent(Ui<Button>(parent, name), target, method);

        var header = Ui<LBHeader>(ui, "Header");
        Ui<AnimatedButton>(header, "Back").gameObject.AddComponent<NavigationBackButton>();
        header.beatLabel = Ui<TextMeshProUGUI>(header, "Beat");
        header.forwardButton = Btn(header, "Forward", track, "MoveToNextBeat");
        header.backwardButton = Btn(header, "Backward", track, "MoveToPreviousBeat");
        var seek = Ui<LBTrackSeek>(ui, "TrackSeek");
        Set(seek, "content", Ui<RectTransform>(seek, "Content"));
        seek.slider = Ui<Slider>(seek, "Slider");

        var controls = Ui<LBControls>(ui, "Controls");
        controls.defaultContainer = Go(controls, "Default");
        controls.recordingContainer = Go(controls, "Recording");
        // Play and Pause are stored as GameObjects, not Buttons.
        controls.playButton = Btn(controls.defaultContainer.transform, "Play", controls, "Play").gameObject;
        controls.pauseButton = Btn(controls.defaultContainer.transform, "Pause", controls, "Pause").gameObject;
        // Record, in the default container, and StopRecording, in the recording container, both
        // call ToggleRecording, so one method starts and stops recording.
        controls.recordButton = Btn(controls.defaultContainer.transform, "Record", controls, "ToggleRecording");
        Btn(controls.recordingContainer.transform, "StopRecording", controls, "ToggleRecording");
        var record = Ui<LBRecordPanel>(ui, "RecordPanel");
        var recordContent = Ui<RectTransform>(record, "Content");
        for (int i = 0; i < 4; i++)
            With(Ui<LBRecordButton>(recordContent, "Record" + i), b => { b.column = i; b.keyCode = ColumnKeys[i]; Ui<Image>(b, "Image"); });

        var selector = Ui<LBPadSelector>(ui, "PadSelector");
        selector.background = Ui<Image>(selector, "Background");
        selector.content = Ui<RectTransform>(selector, "Content");
        Btn(selector.content, "Blue", selector, "ChangePadToBlue");
        Btn(selector.content, "Orange", selector, "ChangePadToOrange");
        Btn(selector.content, "Green", selector, "ChangePadToGreen");
        Btn(selector.content, "Pink", selector, "ChangePadToPink");
        Btn(selector.content, "Delete", selector, "DeletePad");

        var settings = Ui<LBSettings>(ui, "Settings");
        settings.background = Ui<Image>(settings, "Background");
        // Zero scale keeps the settings window invisible until something scales it up.
        settings.window = With(Go(settings, "Window").transform, w => w.localScale = Vector3.zero);
        // The label starts at 0ms, matching the slider's default minimum of 0. The slider takes
        // only whole values from 0 to 500.
        settings.delayLabel = With(Ui<TextMeshProUGUI>(settings.window, "DelayLabel"), l => l.text = "0ms");
        settings.delaySlider = With(Ui<Slider>(settings.window, "Delay"), s => { s.maxValue = 500; s.wholeNumbers = true; });
        settings.padEffectsToggle = Ui<Toggle>(settings.window, "PadEffects");
        Btn(header, "Settings", settings, "Show");
        Btn(settings.window, "Close", settings, "Hide");
        Btn(settings.window, "ClearPads", settings, "ClearPads");
        Btn(settings.window, "ChangeMusic", settings, "ChangeMusic");
        // Export is the one button in the settings window wired to the builder rather than to the
        // settings panel.
        Btn(settings.window, "Export", builder, "ExportKit");

        // The downloader is added to the object that already holds the CanvasGroup.
        var downloader = Ui<CanvasGroup>(ui, "TrackDownloader").gameObject.AddComponent<LBTrackDownloader>();
        downloader.background = Ui<Image>(downloader, "Background");
        downloader.window = Ui<RectTransform>(downloader, "Window");
        downloader.window.gameObject.AddComponent<CanvasGroup>();
        downloader.rowsContainer = Go(downloader.window, "Rows").transform;
        Btn(downloader.window, "Reload", downloader, "ReloadList");
        downloader.separatorPrefab = Once("Separator", () => Prefab("Separator", typeof(RectTransform), typeof(Image)));
        downloader.rowPrefab = Once("TrackRow", () =>
        {
            var row = Prefab("TrackRow", typeof(RectTransform)).AddComponent<LBTrackDownloaderRow>();
            row.kitNameLabel = Ui<TextMeshProUGUI>(row, "KitName");
            row.inspirationLabel = Ui<TextMeshProUGUI>(row, "Inspiration");
            row.pad = Ui<Image>(row, "Pad");
            // The row's Button is created here with no listener.
            Ui<Button>(row, "Button");
            return row.gameObject;
        });
        root.gameObject.SetActive(true);
    }

    static byte[] SilentWav(float seconds)
    {
        // The format is 22050 samples per second, mono, 16-bit. The sample count is truncated
        // before doubling, so n is always even. For 0.2 seconds that is 4410 samples and 8820
        // bytes.
        int n = (int)(22050 * seconds) * 2;
        var w = new BinaryWriter(new MemoryStream());
        // This writes a 44-byte RIFF/WAVE header. The RIFF size 36 + n counts everything after
        // that field, and the fmt chunk is 16 bytes declaring PCM (format 1) with one channel.
        w.Write("RIFF"u8); w.Write(36 + n); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        // The byte rate 44100 is 22050 samples times 2 bytes, and the block align is 2. The data
        // is n zero bytes, which is silence in signed 16-bit PCM, and BinaryWriter writes
        // little-endian, as WAV expects.
        w.Write(22050); w.Write(44100); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(n); w.Write(new byte[n]);
        return ((MemoryStream)w.BaseStream).ToArray();
    }
}
