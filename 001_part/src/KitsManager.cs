using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Persistent singleton that keeps the kits catalogue: fetched from the server as changes since
/// the last timestamp, merged into the cached list, and saved through Persistor.
/// </summary>
public class KitsManager : MonoBehaviour {

    [Serializable]
    public class KitEvent : UnityEvent<Kit> { }

    public static KitsManager Instance;

    private const string DataPersistKey = "kits_manager_data";
    private const string KitUrlFormat = "https://kits.example/Kits/{0}.kit";

    // The difficulty the cached scores were fetched for; a different one needs the whole list.
    private const string DifficultyKey = "kits_difficulty";

    public UnityEvent onKitsUpdated = new UnityEvent();
    public KitEvent onPurchaseKit = new KitEvent();

    private Kit[] kits = new Kit[0];
    private long timestamp;

    public Kit[] Kits {
        get {
            return kits;
        }
    }

    public bool UpdatedSinceAppOpen { get; private set; }

    /// <summary>
    /// Saved, so a full update asked for before a restart (an app update, a login) still happens.
    /// </summary>
    public static bool ForceKitsListUpdate {
        get {
            return UserPreferences.GetBool("force_kits_list_update");
        }
        set {
            UserPreferences.SetBool("force_kits_list_update", value);
        }
    }

    public bool HasNewKits {
        get {
            return UserPreferences.GetBool("has_new_kits");
        }
        set {
            UserPreferences.SetBool("has_new_kits", value);
        }
    }

    void Awake() {

        if (Instance != null) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        var data = Persistor.Restore<KitsManagerData>(DataPersistKey);
        if (data != null) {
            kits = data.kits;
            timestamp = data.timestamp;
        }
    }

    /// <summary>
    /// The catalogue is fetched once on app open; screens only ask again when that has not
    /// succeeded (UpdatedSinceAppOpen).
    /// </summary>
    void Start() {
        UpdateKits(null);
    }

    public void UpdateKits(Action<bool> onDone) {
        StartCoroutine(UpdateKitsCoroutine(onDone));
    }

    IEnumerator UpdateKitsCoroutine(Action<bool> onDone) {
        int difficulty = (int)MainManager.Instance.Difficulty;
        // Scores come per difficulty, so another difficulty than the cached one refetches everything.
        bool fullUpdate = ForceKitsListUpdate || UserPreferences.GetInt(DifficultyKey) != difficulty;

        GetKitsData result = null;
        yield return API.GetKitsList(fullUpdate ? 0 : timestamp, difficulty, data => result = data);

        if (result == null) {
            if (onDone != null) {
                onDone(false);
            }
            yield break;
        }

        ApplyKitsData(result, fullUpdate);

        timestamp = result.timestamp;
        ForceKitsListUpdate = false;
        UserPreferences.SetInt(DifficultyKey, difficulty);
        UpdatedSinceAppOpen = true;
        Save();

        onKitsUpdated.Invoke();

        if (onDone != null) {
            onDone(true);
        }
    }

    void ApplyKitsData(GetKitsData data, bool fullUpdate) {
        Kit[] oldKits = kits;

        foreach (var kit in data.kits.Where(x => x.ShouldDelete)) {
            kit.DeletePersistentData();
        }

        // A full update starts from an empty list, so kits gone from the server disappear. Merge
        // checks the old copy for deletion, not the incoming one, so deleted kits are dropped here.
        kits = ArrayHelper.Merge(fullUpdate ? new Kit[0] : oldKits, data.kits, x => x.Id, x => x.IsDeleted, (a, b) => a.Order.CompareTo(b.Order))
            .Where(x => !x.IsDeleted)
            .ToArray();

        // Before the server values below, so the old per-kit prefs do not overwrite fresher ones.
        UserPreferencesMigration.MigrateKitsIfNeeded();

        foreach (var kit in kits) {
            // Kits unknown to a non-empty previous list are new; on the very first fetch none are.
            if (oldKits.Length > 0 && !oldKits.Any(x => x.Id == kit.Id)) {
                kit.IsNew = true;
                HasNewKits = true;
            }

            // The purchases list holds every purchase, also of kits unchanged since the timestamp.
            if (data.purchases.Contains(kit.Id)) {
                kit.IsPurchasedRemote = true;
            }

            var best = data.bestScores.FirstOrDefault(x => x.kitId == kit.Id);
            if (best != null) {
                kit.SetKing(best.user.name, best.user.imageUrl, best.score);
            } else if (fullUpdate) {
                kit.RemoveKing();
            }

            var userScore = data.userScores.FirstOrDefault(x => x.kitId == kit.Id);
            if (userScore != null) {
                kit.HighestScore = userScore.score;
                kit.BestPerfectRatio = userScore.hits;
            }
        }
    }

    void Save() {
        Persistor.Persist(DataPersistKey, new KitsManagerData { kits = kits, timestamp = timestamp });
    }

    /// <summary>
    /// The next update fetches the whole list.
    /// </summary>
    public void ResetTimestamp() {
        timestamp = 0;
        Save();
    }

    /// <summary>
    /// Drops what belonged to the signed-out account: its purchases. The next update fetches the
    /// whole list again.
    /// </summary>
    public void ClearData() {
        foreach (var kit in kits) {
            kit.IsPurchasedRemote = false;
        }

        timestamp = 0;
        UpdatedSinceAppOpen = false;
        Save();

        onKitsUpdated.Invoke();
    }

    /// <summary>
    /// Writes the kit's bundle to Kit.AssetBundlePath, so Kit.IsDownloaded turns true. A kit already
    /// on disk is only downloaded again when forced. onDone tells whether the kit is on disk.
    /// </summary>
    public IEnumerator DownloadKit(Kit kit, bool force = false, Action<float> progress = null, Action<bool> onDone = null) {
        if (kit.IsDownloaded && !force) {
            if (onDone != null) {
                onDone(true);
            }
            yield break;
        }

        var request = new UnityWebRequest(string.Format(KitUrlFormat, kit.Id));
        request.downloadHandler = new DownloadHandlerBuffer();
        var operation = request.SendWebRequest();

        while (!request.isDone) {
            if (progress != null) {
                progress(request.downloadProgress);
            }
            yield return null;
        }

        yield return operation;

        bool success = string.IsNullOrEmpty(request.error);
        if (success) {
            Directory.CreateDirectory(kit.DataPath);
            File.WriteAllBytes(kit.AssetBundlePath, request.downloadHandler.data);

            if (progress != null) {
                progress(1);
            }
        }

        if (onDone != null) {
            onDone(success);
        }
    }
}
