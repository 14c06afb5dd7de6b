using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Persistent singleton holding the server stats (current season, new kits) fetched since the
/// main menu's stats timestamp. Stats stays null until the first answer.
/// </summary>
public class AppStatsManager : MonoBehaviour
{
    public static AppStatsManager Instance;

    public UnityEvent onUpdateStats = new UnityEvent();

    public StatsData Stats { get; private set; }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void UpdateStats(Action<bool> onDone)
    {
        StartCoroutine(UpdateStatsCoroutine(onDone));
    }

    IEnumerator UpdateStatsCoroutine(Action<bool> onDone)
    {
        StatsData result = null;
        long since = MainMenuController.StatsTimestamp;
        yield return API.GetStats(since, data => result = data);

        if (result == null)
        {
            if (onDone != null)
                onDone(false);
            yield break;
        }

        Stats = result;
        MainMenuController.StatsTimestamp = result.timestamp;

        // hasNewKits tells of kits added since the last stats; the flag stays until the kit list is opened.
        // On the first ask every kit counts as known, as KitsManager marks none new on its first fetch.
        if (result.hasNewKits && since != 0)
            KitsManager.Instance.HasNewKits = true;

        onUpdateStats.Invoke();

        if (onDone != null)
            onDone(true);
    }
}
