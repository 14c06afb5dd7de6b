// The host's part for the shared screens: the alert prefabs of AlertManager and the settings canvas.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>The AlertManager each scene holds (it is not persistent), with its alert prefabs.</summary>
    public static AlertManager SceneAlerts() => UnityEngine.Object.Instantiate(Once("AlertManager", () =>
    {
        var alerts = Prefab("AlertManager").AddComponent<AlertManager>();
        Set(alerts, "alertMessagePrefab", Titled(AlertPrefab<AlertMessage>("AlertMessage", "OK")));
        Set(alerts, "alertCancelablePrefab", Titled(AlertPrefab<AlertCancelable>("AlertCancelable", "Cancel", "OK")));
        Set(alerts, "alertWithoutButtonPrefab", Titled(AlertPrefab<AlertWithoutButton>("AlertWithoutButton")));
        Set(alerts, "askForNotificationsPrefab", Titled(With(AlertPrefab<AlertCancelable>("AlertAskForNotifications", "Cancel", "Turn on"),
            a => a.forcesButtonClick = true), "Stay tuned", "Turn on notifications to hear about new kits and seasons."));
        var loading = AlertPrefab<AlertLoading>("AlertLoading");
        loading.forcesButtonClick = true;
        loading.label = Ui<TextMeshProUGUI>(loading.window, "Label");
        loading.cancelButton = (RectTransform)Button(loading.window, "Cancel", loading, "CancelLoading").transform;
        Set(loading, "progressSlider", Ui<Slider>(loading.window, "Progress"));
        Set(alerts, "loadingPrefab", loading.gameObject);
        KitsAlerts(alerts);
        StoreAlerts(alerts);
        return alerts.gameObject;
    })).GetComponent<AlertManager>();

    /// <summary>An alert prefab: its canvas, dimming background and window, with a labelled button per
    /// title, wired as the editor would: the first closes (OnButtonClose), the second succeeds (OnButtonSuccess).</summary>
    public static T AlertPrefab<T>(string name, params string[] buttons) where T : Alert
    {
        var alert = Canvas<T>(Prefab(name));
        alert.background = Ui<Image>(alert, "Background");
        alert.window = Ui<RectTransform>(alert, "Window");
        alert.buttonLabels = buttons.Select((title, i) => With(Ui<TextMeshProUGUI>(
            Button(alert.window, title, alert, i == 0 ? "OnButtonClose" : "OnButtonSuccess"), "Label"), l => l.text = title)).ToArray();
        return alert;
    }

    /// <summary>The title and message labels of an alert that has them, with the prefab's own texts.</summary>
    static GameObject Titled(Alert alert, string title = "", string message = "")
    {
        Set(alert, "titleLabel", With(Ui<TextMeshProUGUI>(alert.window, "Title"), l => l.text = title));
        Set(alert, "messageLabel", With(Ui<TextMeshProUGUI>(alert.window, "Message"), l => l.text = message));
        return alert.gameObject;
    }

    static IEnumerable<(string id, GameObject prefab)> SharedCanvases()
    {
        yield return ("settings", SettingsCanvasPrefab());
    }

    /// <summary>The settings screen: back button (also the back key), restore purchases and the subscribers'
    /// subscription button, sound and notification toggles, rate, calibrate, level builder and reset, then the account panel.</summary>
    static GameObject SettingsCanvasPrefab()
    {
        var canvas = Screen<SettingsCanvas>("SettingsCanvas");
        canvas.background = Ui<Image>(canvas, "Background");
        Back(canvas);
        var settings = Ui<SettingsController>(canvas, "Content");
        settings.restorePurchasesButton = Button(settings, "RestorePurchases", settings, "RestorePurchases").gameObject;
        Button(settings, "ManageSubscription", settings, "ManageSubscription").gameObject.AddComponent<SettingsSubscriptionButton>();
        Ui<Toggle>(settings, "Sounds").gameObject.AddComponent<SystemSoundsSettingsToggle>().key = "sounds_muted";
        Ui<Toggle>(settings, "Notifications").gameObject.AddComponent<NotificationsToggle>().key = "notifications";
        foreach (var action in new[] { "RateOnAppStore", "Calibrate", "ShowLevelBuilder", "ResetAllData" })
            Button(settings, action, settings, action);
        SettingsAccountPanel(canvas, settings.transform);
        return canvas.gameObject;
    }
}
