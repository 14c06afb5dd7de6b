/*
 * Checks the shared UI from a started app: AlertManager's alerts, their buttons, outside taps and
 * dragging; the loading alert's late progress bar and cancel; the settings canvas with the back
 * key working through the alerts first; the notification toggle and the Firebase Messaging calls
 * it makes; the kit-start count; and haptics, share and more-apps reaching the device layer.
 * Labels and TapOutside are the shared probes: the first reads an alert's texts in hierarchy
 * order, the second fires a pointer-down on its background.
 */
using System.Linq;
using System.Threading;
using Firebase.Messaging;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>The shared screens from the start: alerts, the settings canvas and the device extras.</summary>
public class SharedTests : GameTest, IClassFixture<ServerFixture>
{


    /// <summary>
    /// The asserts compare these texts as ordered arrays, so they depend on the order of the labels
    /// in the hierarchy.
    /// </summary>
    static string[] Labels(Component root) => root.GetComponentsInChildren<TextMeshProUGUI>().Select(l => l.text).ToArray();

    static void TapOutside(Alert alert)
    {
        // A PointerEventData built with a null event system is enough for the trigger; the tick
        // lets the close or the shake start.
        alert.background.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData(null));
        Player.Tick();
    }

    [Fact]
    public void AlertsShowTheirTextsAndRunTheChosenButtonsAction()
    {
        StartAtMenu();
        var alerts = AlertManager.Instance;
        string chosen = null;

        var message = alerts.ShowMessageOK("Hi", "A message", () => chosen = "ok");
        // Button text first, then title, then message; button texts are shown in upper case, as
        // with "STOP" for "Stop" below.
        Assert.Equal(new[] { "OK", "Hi", "A message" }, Labels(message));
        // Dragged by one pixel, the window moves by no more than that.
        var drag = message.window.GetComponent<AlertWindow>();
        drag.OnBeginDrag(new PointerEventData(null) { position = new Vector2(500, 500) });
        drag.OnDrag(new PointerEventData(null) { position = new Vector2(501, 500) });
        // InRange is inclusive: after a one-pixel drag, x must lie between 0 and 1.
        Assert.InRange(message.window.anchoredPosition.x, 0, 1);
        TapOutside(message); // a tap outside closes a plain message
        Assert.Equal("ok", chosen);
        Assert.Empty(alerts.OpenedAlerts);
        Player.Run(1);
        // Unity's == reports the destroyed alert as null once its hide has run.
        Assert.True(message == null, "the closed alert was not destroyed");

        var yesNo = alerts.ShowCancelableYesNo("Q", "Like it?", () => chosen = "yes", () => chosen = "no");
        Assert.Equal(new[] { "NO", "YES" }, Labels(yesNo).Take(2));
        // Single means the yes/no alert survived the outside tap.
        TapOutside(yesNo); // must be answered: a tap outside only shakes it
        Assert.Single(alerts.OpenedAlerts);
        Tap(yesNo, "YES");
        Assert.Equal("yes", chosen);
        // Called with the trailing false argument, the alert still runs its own no action when NO
        // is tapped.
        var noYes = alerts.ShowCancelableYesNo("Q", "Like it?", () => chosen = "yes", () => chosen = "no", false);
        Tap(noYes, "NO");
        Assert.Equal("no", chosen);
        var difficulty = alerts.ShowDifficultySelector(() => chosen = "difficulty");
        Tap(difficulty, "Close");
        Assert.Equal("difficulty", chosen);
        var cancelable = alerts.ShowCancelable("T", "M", "Go", "Stop", () => chosen = "go", () => chosen = "stop");
        Tap(cancelable, "STOP");
        Assert.Equal("stop", chosen);

        var waiting = alerts.ShowWithoutButton("Wait", "Working");
        // An alert without buttons ignores outside taps and stays open until Hide.
        TapOutside(waiting);
        Assert.Equal(new[] { "Wait", "Working" }, Labels(waiting));
        Assert.Single(alerts.OpenedAlerts);
        waiting.Hide();

        bool allowed = false;
        var ask = alerts.ShowAskForNotifications(() => allowed = true);
        // Only the first three labels are compared.
        Assert.Equal(new[] { "CANCEL", "TURN ON", "Stay tuned" }, Labels(ask).Take(3));
        Tap(ask, "TURN ON");
        Assert.True(allowed);
        Assert.Empty(alerts.OpenedAlerts);

        // A dimming overlay shown again while its hide still fades stays shown.
        var overlay = new GameObject("Overlay", typeof(RectTransform)).AddComponent<Image>();
        overlay.gameObject.AddComponent<OverlayBackground>().Show();
        overlay.GetComponent<OverlayBackground>().Hide();
        Player.Run(0.2f);
        overlay.GetComponent<OverlayBackground>().Show();
        Player.Run(0.6f);
        Assert.True(overlay.enabled);
        NoNewExceptions();
    }

    [Fact]
    public void TheLoadingAlertShowsProgressLateAndCanBeCancelled()
    {
        StartAtMenu();
        var alerts = AlertManager.Instance;
        bool cancelled = false;
        var loading = alerts.ShowLoading("Downloading", true, () => cancelled = true);
        // Calling ShowLoading with no arguments returns the alert already open instead of making
        // another.
        Assert.Same(loading, alerts.ShowLoading());
        Assert.Equal("DOWNLOADING", loading.label.text);
        Assert.True(loading.cancelButton.gameObject.activeSelf);
        var bar = loading.GetComponentInChildren<Slider>(true);

        // Quick loads never show the bar; after two seconds it appears and follows the progress.
        loading.SetProgress(0.3f);
        Assert.False(bar.gameObject.activeSelf);
        // The two-second delay is passed in real time with Thread.Sleep, not on the player's
        // clock; 2100 ms is just past it.
        Thread.Sleep(2100);
        loading.SetProgress(0.4f);
        loading.SetProgress(0.6f);
        Assert.True(bar.gameObject.activeSelf);
        // The bar shows the latest progress, 0.6.
        Assert.Equal(0.6f, bar.value);

        TapOutside(loading); // a tap outside does not cancel
        Assert.False(cancelled);
        Tap(loading, "Cancel");
        Assert.True(cancelled);
        // Cancel runs its action and closes the alert.
        Assert.Empty(alerts.OpenedAlerts);

        var plain = alerts.ShowLoading();
        // The default label, and no cancel button.
        Assert.Equal("LOADING...", plain.label.text);
        Assert.False(plain.cancelButton.gameObject.activeSelf);
        alerts.HideLoading();
        Assert.Empty(alerts.OpenedAlerts);
        NoNewExceptions();
    }

    [Fact]
    public void TheSettingsCanvasIsPresentedAndLeftByItsBackButtonOrTheBackKeyAfterTheAlerts()
    {
        StartAtMenu();
        var menu = CanvasNavigation.CurrentCanvas;
        SettingsCanvas.Instance.Present(); // the main menu's settings button
        var settings = SettingsCanvas.Instance;
        Player.Run(1.5f);
        Assert.Same(settings, CanvasNavigation.CurrentCanvas);
        Assert.True(settings.Canvas.enabled);
        // After the 1.5 s transition, settings is current and its canvas enabled while the menu's
        // is disabled.
        Assert.False(menu.Canvas.enabled);

        // The back key cancels the top alert first; one that must be answered stays.
        string closed = null;
        AlertManager.Instance.ShowMessageClose("T", "M", () => closed = "message");
        var confirm = AlertManager.Instance.ShowCancelable("T", "M");
        // The cancelable alert is on top and must be answered, so the back key leaves both alerts
        // open.
        PressBack();
        Assert.Equal(2, AlertManager.Instance.OpenedAlerts.Count);
        confirm.Hide();
        // With the confirm hidden, the back key closes the message and runs its close action;
        // settings is still presented.
        PressBack();
        Assert.Equal("message", closed);
        Assert.True(settings.IsPresented);
        PressBack();
        Assert.False(settings.IsPresented);
        Assert.Same(menu, CanvasNavigation.CurrentCanvas);
        // The menu's canvas is enabled at once, but settings' canvas is disabled only after its
        // transition.
        Assert.True(menu.Canvas.enabled);
        Player.Run(1.5f);
        Assert.False(settings.Canvas.enabled);

        bool dismissed = false;
        // The callback given to Present runs when settings is dismissed by Back.
        settings.Present(() => dismissed = true);
        Player.Run(0.5f);
        Tap(settings, "Back");
        Assert.True(dismissed);
        Assert.False(settings.IsPresented);
        NoNewExceptions();
    }

    [Fact]
    public void SettingsSwitchNotificationsRateTheAppAndOpenTheLevelBuilderAndCalibration()
    {
        StartAtMenu();
        // A user id adds a per-user topic next to "general".
        LoginManager.Instance.UserId = "u42";
        var settings = SettingsCanvas.Instance;
        settings.Present();
        Player.Tick();

        var notifications = settings.GetComponentsInChildren<Toggle>().First(t => t.name == "Notifications");
        Assert.False(notifications.isOn);
        notifications.isOn = true;
        Assert.True(UserPreferences.GetBool("notifications"));
        // Turning on records the permission request, then one subscription per topic.
        Assert.Equal(new[] { "permission", "subscribe:general", "subscribe:u42" }, FirebaseMessaging.StandInCalls);
        notifications.isOn = false;
        Assert.False(UserPreferences.GetBool("notifications"));
        // The recorded calls keep accumulating, so the three from turning on are skipped.
        Assert.Equal(new[] { "unsubscribe:general", "unsubscribe:u42" }, FirebaseMessaging.StandInCalls.Skip(3));
        Assert.Equal("", UserPreferences.GetString("notifications_subscribed_topics"));

        Tap(settings, "RateOnAppStore");
        // The second tap opens nothing, so exactly one URL is recorded.
        Tap(settings, "RateOnAppStore"); // asked once only
        Assert.Equal(new[] { "market://details?id=YOUR_ANDROID_APP_ID" }, Player.OpenedUrls);
        NoNewExceptions();

        // The level builder is left by its back button, then by the back key, for the menu.
        Tap(settings, "ShowLevelBuilder");
        Assert.True(Player.RunUntil(() => Active == "LevelBuilder", 5), "the level builder was not opened");
        Tap("Back");
        AtMenu();
        Tap("Settings");
        Tap(SettingsCanvas.Instance, "ShowLevelBuilder");
        Assert.True(Player.RunUntil(() => Active == "LevelBuilder", 5), "the level builder was not opened again");
        PressBack();
        AtMenu();
        // A non-null kit, so the test can see Calibrate clear it.
        MainManager.Instance.CurrentKit = KitsManager.Instance.Kits.FirstOrDefault();
        Tap("Settings");
        Tap(SettingsCanvas.Instance, "Calibrate");
        Assert.True(MainManager.Instance.NeedsCalibration);
        Assert.Null(MainManager.Instance.CurrentKit);
        Assert.True(Player.RunUntil(() => Active == "Game" && LevelController.Instance?.IsInputLocked == false, 20), "calibration was not opened");
        // Played through, the calibration goes back to the menu (the kit left null) with no exception.
        GameplayRulesTests.Play(() => Active == "Main", _ => true, new System.Collections.Generic.HashSet<TileData>());
        AtMenu();
        NoNewExceptions();
    }

    [Fact]
    public void TheFifthKitStartTurnsNotificationsOnAndAsksForThePermissionOnce()
    {
        // Three kit starts before: the fourth does not ask; the fifth (the pause menu's restart) turns notifications on.
        GameplayRulesTests.EnterLevel(1, () => MainManager.Instance.KitStartCount = 3);
        var fourth = LevelController.Instance;
        Assert.False(UserPreferences.GetBool("notifications"));
        Assert.Empty(FirebaseMessaging.StandInCalls);
        Tap("Pause");
        Tap(LevelController.Instance.pauseMenu.transform, "Restart");
        // The restart builds a new LevelController, which is how the test tells the fifth start
        // apart from the fourth.
        Assert.True(Player.RunUntil(() => LevelController.Instance != fourth && LevelController.Instance?.IsInputLocked == false, 20), "the level did not restart");
        Assert.True(UserPreferences.GetBool("notifications"));
        // Only the general topic here, unlike the settings toggle with a user id set.
        Assert.Equal(new[] { "permission", "subscribe:general" }, FirebaseMessaging.StandInCalls);
        NoNewExceptions();
    }

    [Fact]
    public void HapticsShareAndMoreAppsReachTheDevice()
    {
        StartApp();
        HapticFeedback.Play("*-123").SetLoops(2);
        Player.Run(1);
        // Played with two loops, this pattern gives the 8 counted vibrations.
        Assert.Equal(8, Handheld.StandInVibrations);

        // With vibration disabled the count stays at 8, and false is stored under
        // vibration_enabled, since GetBool's default here is true.
        Vibration.Enabled = false;
        HapticFeedback.Play("*3");
        Player.Run(1);
        Assert.Equal(8, Handheld.StandInVibrations);
        Assert.False(UserPreferences.GetBool("vibration_enabled", true));

        var panel = new GameObject("Extras");
        // ShareImg builds an Android intent typed image/jpeg; its last call starts the activity.
        panel.AddComponent<Share>().ShareImg();
        Assert.Contains("android.content.Intent.setType(image/jpeg)", AndroidJavaObject.StandInCalls);
        Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)", AndroidJavaObject.StandInCalls.Last());
        var more = panel.AddComponent<MoreApps>();
        more.AndroidUrl = "market://search?q=pub:Example";
        // MoreApps opens exactly its AndroidUrl.
        more.ShowMoreApps();
        Assert.Equal(new[] { "market://search?q=pub:Example" }, Player.OpenedUrls);
    }
}
