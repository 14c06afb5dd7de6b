/*
 * Loads a localization table from a CSV resource and serves translated strings by key through the
 * static GetText and Format. The header row names languages as SystemLanguage names. LoadLanguage
 * finds the matching column, copies each row's first cell (the key) and that column's cell (the
 * value) into one dictionary, then notifies each registered watcher. A single persistent instance
 * does this at startup, trying the device language first and falling back to the configured
 * default.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LanguageManager : MonoBehaviour
{
    public static string ResourcesDirectory = "Localization";
    public static string CSVResourcePath { get { return ResourcesDirectory + "/Localization"; } }
    public static string ConfigResourcePath { get { return ResourcesDirectory + "/Config"; } }
    public static LanguageManager Instance;

    private List<System.Action> onLanguageChange = new List<System.Action>();
    private Dictionary<string, string> dictionary = new Dictionary<string, string>();

    private SystemLanguage currentLanguage;
    private string[] availableLanguages;

    private string[][] rawCSV;
    private LanguageManagerConfig config;

    public SystemLanguage CurrentLanguage { get { return currentLanguage; } }
    public string[] AvailableLanguages { get { return availableLanguages; } }

    // SETUP

    private void Awake()
    {
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        config = Resources.Load<LanguageManagerConfig>(ConfigResourcePath);
        // Without the config asset Setup never runs, so the dictionary stays empty and every key
        // gets the fallback text.
        if (config == null) {
            Debug.LogError("LocalizationManager could not be started because its configuration was not found.");
            return;
        }

        Setup();
    }

    public void Setup()
    {
        LoadRawCSV();

        if (!LoadLanguage(Application.systemLanguage)) {
            LoadLanguage(config.DefaultLanguage);
        }

        // The table is dropped after loading; a later LoadLanguage reads it again.
        rawCSV = null;
    }

    private void LoadRawCSV()
    {
        TextAsset textAsset = Resources.Load<TextAsset>(CSVResourcePath);
        string data = textAsset.text;

        rawCSV = CSVReader.Read(data);

        // Keeps each non-empty header cell, in column order.
        availableLanguages = rawCSV[0].Where(x => !string.IsNullOrEmpty(x)).ToArray();
    }

    // EVENT HANDLERS

    public void WatchLanguageChange(System.Action callback)
    {
        onLanguageChange.Add(callback);
    }

    public void StopWatchingLanguageChange(System.Action callback)
    {
        onLanguageChange.Remove(callback);
    }

    //LANGUAGE MANAGER

    public bool LoadLanguage(SystemLanguage language)
    {
        if (rawCSV == null)
            LoadRawCSV();
        int languageIdx = -1;
        for (int i = 0; i < rawCSV[0].Length; i++) 
        {
            // Matching uses the enum's name, so a header cell must read English to match
            // SystemLanguage.English.
            if (rawCSV[0][i] == language.ToString()) 
            {
                languageIdx = i;
                break;
            }
        }
        
        if (languageIdx < 0) {
            Debug.Log("Could not load language: " + language.ToString());
            return false;
        }

        currentLanguage = language;

        foreach(string[] row in rawCSV) 
        {
            // The header row is copied too, mapping its first cell to the language's name.
            dictionary[row[0]] = row[languageIdx];
        }
        
        LanguageDidChange();
        return true;
    }

    private void LanguageDidChange()
    {
        // Null callbacks are removed during the pass. Stepping i back after RemoveAt keeps the
        // entry that shifted into slot i from being skipped.
        for (int i = 0; i < onLanguageChange.Count; i++) 
        {
            if (onLanguageChange[i] == null) {
                onLanguageChange.RemoveAt(i);
                i--;
                continue;
            }
            onLanguageChange[i].Invoke();
        }
    }

    public static string Format(string key, params object[] args)
    {
        // A missing key formats the fallback text, which has no placeholders, so the arguments are
        // dropped.
        return string.Format(GetText(key), args);
    }

    public static string GetText(string key, string defaultText = null)
    {
        if (Instance == null) {
            // An empty defaultText counts as absent in both fallbacks, so passing "" still yields
            // the fixed message.
            return string.IsNullOrEmpty(defaultText) ? "Translation Manager not found." : defaultText;
        }

        if (Instance.dictionary.ContainsKey(key)) 
        {
            return Instance.dictionary[key];
        }

        return !string.IsNullOrEmpty(defaultText) ? defaultText : "Translation key not found!";
    }
}
