/*
 * Wraps Firebase Remote Config. Init sets defaults for three keys, enables developer mode in debug
 * builds and starts a fetch. After each fetch, fetched values are activated on success, and
 * whatever the outcome the next fetch is scheduled after the cache expiration time. This gives a
 * refresh loop every 15 seconds in debug and 180 seconds otherwise. The public properties read the
 * currently active values on each access.
 */
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;

public static class GameConfiguration
{
    public static bool AutoRefreshEnabled { get { return true; } }
    public static int SecondsToRefresh { get { return SuperTiles.IsDebug ? 15 : 180; } }
    /// <summary>
    /// The seconds are split into minutes and seconds: 180 becomes 3 min 0 s and 15 becomes 0 min
    /// 15 s.
    /// </summary>
    public static TimeSpan CacheExpirationTime { get { return new TimeSpan(0, SecondsToRefresh / 60, SecondsToRefresh % 60); } }

    public static void Init()
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>
        {
            { "multiplayer_bid_multiplier", 1 },
            { "multiplayer_enabled", false },
            { "banner_in_game", false }
        };

        ConfigSettings settings = FirebaseRemoteConfig.Settings;
        settings.IsDeveloperMode = SuperTiles.IsDebug;
        FirebaseRemoteConfig.Settings = settings;
        FirebaseRemoteConfig.SetDefaults(defaults);
        Refresh();
    }

    static void ScheduleRefresh ()
    {
        // When the application is not playing, no further refresh is scheduled and the loop ends.
        if (!Application.isPlaying)
            return;
        
        Task.Delay(CacheExpirationTime).ContinueWith(_ =>
        {
            Refresh();
        });
    }

    static void Refresh ()
    {
        Debug.Log("REMOTE CONFIG: Refreshing.");

        // The same expiration is passed to the fetch, so cached values younger than it are reused
        // rather than fetched again.
        FirebaseRemoteConfig.FetchAsync(CacheExpirationTime).ContinueWith(task =>
        {
            if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
            {
                FirebaseRemoteConfig.ActivateFetched();
                Debug.Log("REMOTE CONFIG: Config database has been updated.");
            }
            else
            {
                Debug.Log("REMOTE CONFIG: Could not fetch new config: " + task.Exception);
            }

            if (AutoRefreshEnabled)
                ScheduleRefresh();
        });
    }

    static bool GetBoolConfig (string key)
    {
        return FirebaseRemoteConfig.GetValue(key).BooleanValue;
    }

    static int GetIntConfig (string key)
    {
        // Remote values arrive as long, and the cast keeps only the low 32 bits.
        return (int)FirebaseRemoteConfig.GetValue(key).LongValue;
    }

    public static bool IsMultiplayerEnabled { get { return GetBoolConfig("multiplayer_enabled"); } }
    public static bool BannerInGame { get { return GetBoolConfig("banner_in_game"); } }
    public static int MultiplayerBidMultiplier { get { return GetIntConfig("multiplayer_bid_multiplier"); } }
}
