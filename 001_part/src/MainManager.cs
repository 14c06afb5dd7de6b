/*
 * Keeps one persistent app-wide object that sets the frame rate, number-formatting culture, error
 * reporting and remote configuration at start-up, and holds shared game state such as the current
 * kit and multiplayer settings. Difficulty, kit start count and the last seen app version live in
 * UserPreferences rather than in fields, so they survive restarts. The version saved in OnDestroy
 * is compared in Start on the next launch to force a kits list refresh after an update. Scene
 * loads go through GetKitAndLoadLevel, which downloads the current kit first when needed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

using Firebase;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using Soomla.Traceback;

public class MainManager : MonoBehaviour {

    /// <summary>
    /// NonSerialized keeps these fields out of Unity serialization, so they start from their code
    /// defaults on every run.
    /// </summary>
    [NonSerialized]
    private Kit currentKit;
    public Kit CurrentKit {
        get {
            return currentKit;
        }
        set {
            currentKit = value;
        }
    }

    [NonSerialized]
    public Kit GameKit;
    [NonSerialized]
    public bool isMultiplayer;

    public Action onDifficultyChange;

    public static MainManager Instance;

    private bool firebaseAnalyticsReady = false;

    [NonSerialized]
    public bool NeedsCalibration;

    [NonSerialized]
    public int multiplayerBidAmount = 30;

    #region difficulty
    /// <summary>
    /// Read from UserPreferences on every access, never cached, so the stored int is the single
    /// source of truth.
    /// </summary>
    public GameDifficulty Difficulty {
        get {
            return (GameDifficulty)UserPreferences.GetInt("difficulty");
        }
        set {
            // Assigning the current value returns early, so listeners and the kits refresh fire
            // only on a real change.
            if (Difficulty == value) {
                return;
            }

            UserPreferences.SetInt("difficulty", (int)value);

            if (onDifficultyChange != null) {
                onDifficultyChange();
            }

            // Skipped when no KitsManager instance exists, so the setter can run without one.
            if (KitsManager.Instance != null) {
                KitsManager.Instance.UpdateKits(null);
            }
        }
    }

    string kitStartKey = "kit_start_count";
    public int KitStartCount {
        get {
            return UserPreferences.GetInt(kitStartKey);
        }
        set {
            UserPreferences.SetInt(kitStartKey, value);
        }
    }
    #endregion

    public string OldAppVersion {
        get {
            return UserPreferences.GetString("app_version");
        }
        set {
            UserPreferences.SetString("app_version", value);
        }
    }

    #region booleans ready
    public bool IsFirebaseAnalyticsReady {
        get {
            return firebaseAnalyticsReady;
        }
    }

    /// <summary>
    /// Tied only to the Firebase Analytics flag, which InitFirebaseAnalytics sets during Awake.
    /// </summary>
    public bool IsReady {
        get {
            return firebaseAnalyticsReady;
        }
    }
    #endregion

    void Awake() {

        // A second copy destroys itself, so the first instance and its state persist across scene
        // loads.
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // vSync is turned off because Unity ignores targetFrameRate while vSyncCount is above
        // zero.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        WebImageCache.Init();

        SetCultureInfo();
        InitSoomla();
        
        InitFirebaseAnalytics();
        InitFirebaseRemoteConfig();

        // If the difficulty is none
        if (Difficulty == GameDifficulty.None) {
            // Assigning through the setter also raises onDifficultyChange and asks KitsManager, if
            // present, to update kits.
            Difficulty = GameDifficulty.Normal;
        }

        MigratePlayerPrefs();
    }

    void MigratePlayerPrefs() {
        UserPreferencesMigration.MigrateGeneralIfNeeded();
    }

    public void SetCultureInfo() {

        // Use the same language for number formatting
        SystemLanguage systemLanguage = Application.systemLanguage;
        // Matches the SystemLanguage enum name against the start of each specific culture's
        // English name; e.g. English picks the first culture, in GetCultures order, whose name
        // begins with "English".
        CultureInfo culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(x => !x.IsNeutralCulture && x.EnglishName.StartsWith(Enum.GetName(systemLanguage.GetType(), systemLanguage)));

        if (culture == null) {
            culture = CultureInfo.CurrentCulture;
        }

        // Setting both cultures makes number formatting and resource lookup follow the chosen
        // culture.
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
    }

    void Start() {

        // OldAppVersion holds the version written by OnDestroy on an earlier run, so a mismatch
        // marks a version change.
        if (Application.version != Instance.OldAppVersion) {
            ApplicationDidUpdate();
        }
    }

    public static void OpenAppStore() {
        Application.OpenURL("market://details?id=com.example.superpadstilesdev");
    }

    void ApplicationDidUpdate() {
        KitsManager.ForceKitsListUpdate = true;
    }

    public void AskForAppReset() {
        AlertManager.Instance.ShowCancelable("Deseja continuar?", "Todos os seus dados serão excluídos. Será preciso iniciar o app novamente.", "Cancelar", "Encerrar app", null, ResetAll);
    }

    public void LockApp() {
    }

    /// <summary>
    /// Deletes all stored preferences and, recursively, every file under the persistent data path,
    /// then quits so the next launch starts with no saved data.
    /// </summary>
    void ResetAll() {
        UserPreferences.DeleteAll();

        // Remove downloaded files
        if (Directory.Exists(Application.persistentDataPath)) {
            Directory.Delete(Application.persistentDataPath, true);
        }

        Application.Quit();
    }

    void InitSoomla() {
        string SOOMLA_SECRET = "<SOOMLA_SECRET>";

        // Initializes SOOMLA's Traceback error submission mechanism
        SoomlaTraceback.Initialize(SOOMLA_SECRET);
    }

    void InitFirebaseRemoteConfig() {
        GameConfiguration.Init();
    }

    void InitFirebaseAnalytics() {
        firebaseAnalyticsReady = true;
    }

    [ContextMenu("Clear PlayerPrefs")]
    void ClearPlayerPrefs() {
        PlayerPrefs.DeleteAll();
        UserPreferences.DeleteAll();
    }

    #region Scene Loader
    public void GetKitAndLoadLevel(string level, bool showsLoadingIfNeeded = true) {

        // A kit already on disk navigates at once, with no loading alert or coroutine.
        if (CurrentKit.IsDownloaded) {
            SceneNavigation.Push(level);
        } else {
            if (showsLoadingIfNeeded) {
                AlertManager.Instance.ShowLoading();
            }

            // Started by method name, which lets Unity stop it later by that same name.
            StartCoroutine("GetKitAndLoadLevelCoroutine", level);
        }
    }

    IEnumerator GetKitAndLoadLevelCoroutine(string level) {
        // Waits for the whole download before the kit's IsDownloaded flag is checked.
        yield return KitsManager.Instance.DownloadKit(CurrentKit);

        // HideLoading runs even when the caller chose not to show the loading alert.
        AlertManager.Instance.HideLoading();

        // A failed download stays on this scene, as the kits list does.
        if (!CurrentKit.IsDownloaded) {
            AlertManager.Instance.ShowMessage(LanguageManager.GetText("app_kits_download_failed_title"),
                LanguageManager.GetText("app_kits_download_failed_message"),
                LanguageManager.GetText("app_generic_close"));
            yield break;
        }

        SceneNavigation.Push(level);
    }
    #endregion

    void OnDestroy() {
        // Saving the running version here gives Start on the next launch a value to compare
        // against.
        OldAppVersion = Application.version;

        if (Instance == this) {
            Instance = null;
        }
    }
}
