// The host's part for the level builder: its scene as the editor would hold it.
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>The LevelBuilder scene: camera, track with its pad prefab, the editor's canvas and its buttons wired as in the scene file.</summary>
    public static void BuildLevelBuilder()
    {
        LevelBuilderAlerts(SceneAlerts());
        var root = new GameObject("LevelBuilder", typeof(RectTransform)).transform;
        root.gameObject.SetActive(false);
        With(Ui<Camera>(root, "Main Camera"), c => { c.orthographic = true; c.orthographicSize = 1; c.gameObject.tag = "MainCamera"; });
        var builder = Ui<LevelBuilder>(root, "LevelBuilder");
        // The scene keeps a placeholder track (bpm 0: no grid) until one is downloaded, and a tap sound: silent placeholders.
        builder.kitData = new KitData();
        builder.audioClip = Player.AudioAsset("placeholder", SilentWav(1));
        builder.tapSource = With(Ui<AudioSource>(builder, "TapSource"), s => { s.playOnAwake = false; s.clip = Player.AudioAsset("tap", SilentWav(0.2f)); });
        builder.trackContainer = Go(root, "TrackContainer").transform;

        var track = Ui<LBTrack>(builder.trackContainer, "Track");
        track.padsContainer = Go(track, "Pads").transform;
        track.beatSeparatorPrefab = Prefab("BeatSeparator", typeof(SpriteRenderer));
        Sprite PadSprite(string name) => With(Sprite.Create(new Texture2D(20, 20), new Rect(0, 0, 20, 20), Vector2.one * 0.5f), s => s.name = name);
        var pad = Prefab("LBPad", typeof(SpriteRenderer), typeof(BoxCollider2D)).AddComponent<LBPad>();
        pad.GetComponent<SpriteRenderer>().sprite = pad.emptySprite = PadSprite("empty");
        pad.blueSprite = PadSprite("blue"); pad.greenSprite = PadSprite("green"); pad.orangeSprite = PadSprite("orange"); pad.pinkSprite = PadSprite("pink");
        pad.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        Set(pad, "blinkSprite", With(Ui<SpriteRenderer>(pad, "Blink"), b => b.enabled = false));
        track.emptyPadPrefab = pad.gameObject;

        var ui = Canvas<CanvasScaler>(Go(root, "Canvas"));
        ui.referenceResolution = new Vector2(1080, 1920);
        Button Btn(Component parent, string name, UnityAction onClick) => With(Ui<Button>(parent, name), b => b.onClick.AddListener(onClick));

        var header = Ui<LBHeader>(ui, "Header");
        header.beatLabel = Ui<TextMeshProUGUI>(header, "Beat");
        header.forwardButton = Btn(header, "Forward", track.MoveToNextBeat);
        header.backwardButton = Btn(header, "Backward", track.MoveToPreviousBeat);
        var seek = Ui<LBTrackSeek>(ui, "TrackSeek");
        Set(seek, "content", Ui<RectTransform>(seek, "Content"));
        seek.slider = Ui<Slider>(seek, "Slider");

        var controls = Ui<LBControls>(ui, "Controls");
        controls.defaultContainer = Go(controls, "Default");
        controls.recordingContainer = Go(controls, "Recording");
        controls.playButton = Btn(controls.defaultContainer.transform, "Play", controls.Play).gameObject;
        controls.pauseButton = Btn(controls.defaultContainer.transform, "Pause", controls.Pause).gameObject;
        controls.recordButton = Btn(controls.defaultContainer.transform, "Record", controls.ToggleRecording);
        Btn(controls.recordingContainer.transform, "StopRecording", controls.ToggleRecording);
        var record = Ui<LBRecordPanel>(ui, "RecordPanel");
        var recordContent = Ui<RectTransform>(record, "Content");
        for (int i = 0; i < 4; i++)
            With(Ui<LBRecordButton>(recordContent, "Record" + i), b => { b.column = i; b.keyCode = ColumnKeys[i]; Ui<Image>(b, "Image"); });

        var selector = Ui<LBPadSelector>(ui, "PadSelector");
        selector.background = Ui<Image>(selector, "Background");
        selector.content = Ui<RectTransform>(selector, "Content");
        Btn(selector.content, "Blue", selector.ChangePadToBlue);
        Btn(selector.content, "Orange", selector.ChangePadToOrange);
        Btn(selector.content, "Green", selector.ChangePadToGreen);
        Btn(selector.content, "Pink", selector.ChangePadToPink);
        Btn(selector.content, "Delete", selector.DeletePad);

        var settings = Ui<LBSettings>(ui, "Settings");
        settings.background = Ui<Image>(settings, "Background");
        settings.window = With(Go(settings, "Window").transform, w => w.localScale = Vector3.zero);
        settings.delayLabel = With(Ui<TextMeshProUGUI>(settings.window, "DelayLabel"), l => l.text = "0ms");
        settings.delaySlider = With(Ui<Slider>(settings.window, "Delay"), s => { s.maxValue = 500; s.wholeNumbers = true; });
        settings.padEffectsToggle = Ui<Toggle>(settings.window, "PadEffects");
        Btn(header, "Settings", settings.Show);
        Btn(settings.window, "Close", settings.Hide);
        Btn(settings.window, "ClearPads", settings.ClearPads);
        Btn(settings.window, "ChangeMusic", settings.ChangeMusic);
        Btn(settings.window, "Export", builder.ExportKit);

        var downloader = Ui<CanvasGroup>(ui, "TrackDownloader").gameObject.AddComponent<LBTrackDownloader>();
        downloader.background = Ui<Image>(downloader, "Background");
        downloader.window = Ui<RectTransform>(downloader, "Window");
        downloader.window.gameObject.AddComponent<CanvasGroup>();
        downloader.rowsContainer = Go(downloader.window, "Rows").transform;
        Btn(downloader.window, "Reload", downloader.ReloadList);
        downloader.separatorPrefab = Prefab("Separator", typeof(RectTransform), typeof(Image));
        var row = Prefab("TrackRow", typeof(RectTransform)).AddComponent<LBTrackDownloaderRow>();
        row.kitNameLabel = Ui<TextMeshProUGUI>(row, "KitName");
        row.inspirationLabel = Ui<TextMeshProUGUI>(row, "Inspiration");
        row.pad = Ui<Image>(row, "Pad");
        Ui<Button>(row, "Button");
        downloader.rowPrefab = row.gameObject;
        root.gameObject.SetActive(true);
    }

    static byte[] SilentWav(float seconds)
    {
        int n = (int)(22050 * seconds) * 2;
        var w = new BinaryWriter(new MemoryStream());
        w.Write("RIFF"u8); w.Write(36 + n); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(22050); w.Write(44100); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(n); w.Write(new byte[n]);
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    /// <summary>The message, cancelable and loading alerts the level builder shows, where the shared alerts do not set them yet.</summary>
    static void LevelBuilderAlerts(AlertManager alerts)
    {
        T Alert<T>(string name, string field) where T : Alert
        {
            var go = Prefab(name, typeof(RectTransform), typeof(Canvas));
            var alert = go.AddComponent<T>();
            alert.background = Ui<Image>(alert, "Background");
            alert.window = Ui<RectTransform>(alert, "Window");
            alert.buttonLabels = Enumerable.Range(0, 2).Select(i => Ui<TextMeshProUGUI>(alert.window, "Button" + i)).ToArray();
            typeof(AlertManager).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(alerts, go);
            return alert;
        }
        var f = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        if (typeof(AlertManager).GetField("alertMessagePrefab", f).GetValue(alerts) == null)
            With(Alert<AlertMessage>("AlertMessage", "alertMessagePrefab"), a => { a.titleLabel = Ui<TextMeshProUGUI>(a.window, "Title"); a.messageLabel = Ui<TextMeshProUGUI>(a.window, "Message"); });
        if (typeof(AlertManager).GetField("alertCancelablePrefab", f).GetValue(alerts) == null)
            With(Alert<AlertCancelable>("AlertCancelable", "alertCancelablePrefab"), a => { a.titleLabel = Ui<TextMeshProUGUI>(a.window, "Title"); a.messageLabel = Ui<TextMeshProUGUI>(a.window, "Message"); });
        if (typeof(AlertManager).GetField("loadingPrefab", f).GetValue(alerts) == null)
            With(Alert<AlertLoading>("AlertLoading", "loadingPrefab"), a =>
            {
                a.label = Ui<TextMeshProUGUI>(a.window, "Label");
                a.cancelButton = Ui<RectTransform>(a.window, "Cancel");
                Set(a, "progressSlider", Ui<Slider>(a.window, "Progress"));
            });
    }
}
