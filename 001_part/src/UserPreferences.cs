/*
 * Keeps typed key/value preferences in memory in a singleton that survives scene loads and writes
 * them through Persistor under one key. Each value type has its own list, so the same key can hold
 * a bool and an int independently. Each setter removes any entry with that key before adding,
 * leaving at most one per key and type. Changes stay in memory until Save, loss of application
 * focus or quit writes them; Awake restores the saved data. Every static accessor except DeleteAll
 * goes through Instance, so it can only be used after the first Awake has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UserPreferences : MonoBehaviour
{
    public static UserPreferences Instance;
    
    private const string DataPersistKey = "user_preferences";

    /// <summary>
    /// Generic key/value pair; the closed subclasses below give each value type a concrete
    /// serializable class.
    /// </summary>
    [Serializable]
    private class UserPreferencesItem<T>
    {
        public string key;
        public T value;
    }

    [Serializable] private class UserPreferencesItemBool : UserPreferencesItem<bool> { }
    [Serializable] private class UserPreferencesItemInt : UserPreferencesItem<int> { }
    [Serializable] private class UserPreferencesItemFloat : UserPreferencesItem<float> { }
    [Serializable] private class UserPreferencesItemLong : UserPreferencesItem<long> { }
    [Serializable] private class UserPreferencesItemString : UserPreferencesItem<string> { }

    [Serializable]
    private class UserPreferencesData
    {
        public List<UserPreferencesItemBool> booleans = new List<UserPreferencesItemBool>();
        public List<UserPreferencesItemInt> integers = new List<UserPreferencesItemInt>();
        public List<UserPreferencesItemFloat> floats = new List<UserPreferencesItemFloat>();
        public List<UserPreferencesItemLong> longs = new List<UserPreferencesItemLong>();
        public List<UserPreferencesItemString> strings = new List<UserPreferencesItemString>();
    }

    /// <summary>
    /// Replaced by Restore in Awake; before that it is an empty set.
    /// </summary>
    private UserPreferencesData data = new UserPreferencesData();

    void Awake()
    {
        // Any later copy destroys itself, so the first instance and its data keep serving the
        // static calls.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        
        DontDestroyOnLoad(gameObject);

        Restore();
    }

    public static void SetBool(string key, bool value)
    {
        // Example: SetBool("sound", true) then SetBool("sound", false) leaves one entry, false,
        // now at the end of the list.
        Instance.data.booleans.RemoveAll(x => x.key == key);
        Instance.data.booleans.Add(new UserPreferencesItemBool { key = key, value = value });
    }

    public static void SetInt(string key, int value)
    {
        Instance.data.integers.RemoveAll(x => x.key == key);
        Instance.data.integers.Add(new UserPreferencesItemInt { key = key, value = value });
    }

    public static void SetFloat(string key, float value)
    {
        Instance.data.floats.RemoveAll(x => x.key == key);
        Instance.data.floats.Add(new UserPreferencesItemFloat { key = key, value = value });
    }

    public static void SetLong(string key, long value)
    {
        Instance.data.longs.RemoveAll(x => x.key == key);
        Instance.data.longs.Add(new UserPreferencesItemLong { key = key, value = value });
    }

    public static void SetString(string key, string value)
    {
        Instance.data.strings.RemoveAll(x => x.key == key);
        Instance.data.strings.Add(new UserPreferencesItemString { key = key, value = value });
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        // FirstOrDefault yields null when the key is absent, so the default is returned; GetBool
        // cannot tell a stored false from a missing key, which ContainsBool can.
        UserPreferencesItemBool item = Instance.data.booleans.FirstOrDefault(x => x.key == key);
        return item != null ? item.value : defaultValue;
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        UserPreferencesItemInt item = Instance.data.integers.FirstOrDefault(x => x.key == key);
        return item != null ? item.value : defaultValue;
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        UserPreferencesItemFloat item = Instance.data.floats.FirstOrDefault(x => x.key == key);
        return item != null ? item.value : defaultValue;
    }

    public static long GetLong(string key, long defaultValue = 0)
    {
        UserPreferencesItemLong item = Instance.data.longs.FirstOrDefault(x => x.key == key);
        return item != null ? item.value : defaultValue;
    }

    public static string GetString(string key, string defaultValue = null)
    {
        UserPreferencesItemString item = Instance.data.strings.FirstOrDefault(x => x.key == key);
        return item != null ? item.value : defaultValue;
    }

    public static bool ContainsBool(string key)
    {
        return Instance.data.booleans.Any(x => x.key == key);
    }

    public static bool ContainsInt(string key)
    {
        return Instance.data.integers.Any(x => x.key == key);
    }

    public static bool ContainsFloat(string key)
    {
        return Instance.data.floats.Any(x => x.key == key);
    }

    public static bool ContainsLong(string key)
    {
        return Instance.data.longs.Any(x => x.key == key);
    }

    public static bool ContainsString(string key)
    {
        return Instance.data.strings.Any(x => x.key == key);
    }

    /// <summary>
    /// Unlike the other accessors it tolerates a missing Instance, and it always deletes the
    /// persisted copy as well, so the clear holds without a Save.
    /// </summary>
    public static void DeleteAll()
    {
        if (Instance != null)
        {
            Instance.data.booleans.Clear();
            Instance.data.integers.Clear();
            Instance.data.floats.Clear();
            Instance.data.longs.Clear();
            Instance.data.strings.Clear();
        }

        Persistor.Delete(DataPersistKey);
    }

    public static void DeleteBool(string key)
    {
        Instance.data.booleans.RemoveAll(x => x.key == key);
    }

    public static void DeleteInt(string key)
    {
        Instance.data.integers.RemoveAll(x => x.key == key);
    }

    public static void DeleteFloat(string key)
    {
        Instance.data.floats.RemoveAll(x => x.key == key);
    }

    public static void DeleteLong(string key)
    {
        Instance.data.longs.RemoveAll(x => x.key == key);
    }

    public static void DeleteString(string key)
    {
        Instance.data.strings.RemoveAll(x => x.key == key);
    }

    private static void Restore()
    {
        // A null from Persistor falls back to an empty preference set.
        Instance.data = Persistor.Restore<UserPreferencesData>(DataPersistKey) ?? new UserPreferencesData();
    }

    public static void Save()
    {
        Instance.PersistData();
    }

    /// <summary>
    /// Instance method, but it writes the static Instance's data; on the surviving singleton these
    /// are the same object.
    /// </summary>
    private void PersistData()
    {
        Persistor.Persist(DataPersistKey, Instance.data);
    }

    /// <summary>
    /// Writes whenever the application loses focus, not only on quit, so changes are not held only
    /// in memory while the app is in the background.
    /// </summary>
    void OnApplicationFocus(bool isFocused)
    {
        if (!isFocused)
        {
            PersistData();
        }
    }

    void OnApplicationQuit()
    {
        PersistData();
    }
    
}
