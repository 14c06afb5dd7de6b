/*
 * Copies old PlayerPrefs values into UserPreferences once per flag: a general set of keys and,
 * separately, per-kit keys for every kit KitsManager holds. Keys missing from PlayerPrefs are
 * skipped, so readers get their UserPreferences defaults. Each pass sets its flag and saves only
 * after all copies, so an exception midway leaves the flag unset and the pass runs again next
 * time.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public static class UserPreferencesMigration
{
    public static void MigrateGeneralIfNeeded()
    {
        if (UserPreferences.GetBool("general_migrated")) return;

        MigrateBool("has_calibrated");
        MigrateBool("notifications");
        MigrateBool("asked_for_notifications");
        MigrateInt("coins");
        MigrateFloat("calibration");
        MigrateInt("difficulty");
        MigrateBool("force_kits_list_update");
        // LoginManager keeps this as a string; the old int still parses as its State.
        if (PlayerPrefs.HasKey("login_method"))
            UserPreferences.SetString("login_method", PlayerPrefs.GetInt("login_method").ToString());
        // The key appToken is stored under the new name user_token.
        MigrateString("appToken", "user_token");
        MigrateBool("active_subscription");
        MigrateBool("has_new_kits");
        MigrateString("user_id");
        MigrateInt("kit_start_count");
        MigrateString("app_version");
        MigrateBool("app_review_requested");

        UserPreferences.SetBool("general_migrated", true);
        UserPreferences.Save();
    }

    public static void MigrateKitsIfNeeded()
    {
        if (UserPreferences.GetBool("kits_migrated")) return;

        // Needs KitsManager's kit list to be loaded; kits added after the flag is set are not
        // migrated.
        Kit[] kits = KitsManager.Instance.Kits;
        foreach(Kit kit in kits)
        {
            MigrateKit(kit.Id);
        }

        UserPreferences.SetBool("kits_migrated", true);
        UserPreferences.Save();
    }

    private static void MigrateKit(int id)
    {
        // Keys are built from the kit id, e.g. id 7 gives kit_7_isnew.
        MigrateBool($"kit_{id}_isnew");
        MigrateFloat($"kit_{id}_hits");
        MigrateInt($"kit_{id}_record");
        MigrateBool($"kit_{id}_purchased");
        MigrateBool($"kit_{id}_has_king");
        MigrateString($"kit_{id}_king_name");
        MigrateString($"kit_{id}_king_image_url");
        MigrateInt($"kit_{id}_king_score");
    }

    private static void MigrateBool(string key)
    {
        // PlayerPrefs holds these as ints; any nonzero value becomes true.
        if (PlayerPrefs.HasKey(key))
            UserPreferences.SetBool(key, PlayerPrefs.GetInt(key) != 0);
    }

    private static void MigrateInt(string key)
    {
        if (PlayerPrefs.HasKey(key))
            UserPreferences.SetInt(key, PlayerPrefs.GetInt(key));
    }

    private static void MigrateString(string key, string newKey = null)
    {
        if (PlayerPrefs.HasKey(key))
            UserPreferences.SetString(newKey ?? key, PlayerPrefs.GetString(key));
    }

    private static void MigrateFloat(string key)
    {
        if (PlayerPrefs.HasKey(key))
            UserPreferences.SetFloat(key, PlayerPrefs.GetFloat(key));
    }

    private static void MigrateLong(string key)
    {
        // Longs are read from a string; Int64.Parse throws if it is not a whole number in range.
        if (PlayerPrefs.HasKey(key))
            UserPreferences.SetLong(key, Int64.Parse(PlayerPrefs.GetString(key)));
    }
}
