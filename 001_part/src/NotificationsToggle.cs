/*
 * Turns notifications on or off in the notifications manager when the toggle changes, ignoring
 * changes made before initialization.
 */
using UnityEngine;

public class NotificationsToggle : SettingsToggle
{
    protected override void OnValueWillUpdate(bool enabled) {
        if (!isInitialized) { return; }

        if (enabled) {
            NotificationsManager.Instance.EnableNotifications();
        }
        else {
            NotificationsManager.Instance.DisableNotifications();
        }
    }
}
