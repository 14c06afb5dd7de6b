// Stand-in for UnityEngine's PlayerPrefs (a JSON file in the stand-in data folder, written through on each change).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static Store store;
        static string loadedFrom;

        static PlayerPrefs() { StandIn.Player.Resetting += () => { lock (gate) store = null; }; }

        static string FilePath => Path.Combine(StandIn.Player.DataRoot, "PlayerPrefs.json");

        static Store S
        {
            get
            {
                var path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    try { store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : null; } catch (JsonException) { store = null; }
                    store ??= new Store();
                }
                return store;
            }
        }

        static T Get<T>(System.Func<Store, Dictionary<string, T>> d, string key, T def) { lock (gate) return d(S).TryGetValue(key, out var v) ? v : def; }

        static void Set<T>(System.Func<Store, Dictionary<string, T>> d, string key, T value)
        {
            // Each Set writes the whole file at once in this stub, whereas Unity keeps changes in
            // memory until Save is called or the application quits.
            lock (gate) { Remove(S, key); d(S)[key] = value; Save(); }
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(s => s.Ints, key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(s => s.Floats, key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(s => s.Strings, key, defaultValue);
        public static void SetInt(string key, int value) => Set(s => s.Ints, key, value);
        public static void SetFloat(string key, float value) => Set(s => s.Floats, key, value);
        public static void SetString(string key, string value) => Set(s => s.Strings, key, value ?? "");

        public static bool HasKey(string key)
        {
            lock (gate) { var s = S; return s.Ints.ContainsKey(key) || s.Floats.ContainsKey(key) || s.Strings.ContainsKey(key); }
        }

        static bool Remove(Store s, string key) => s.Ints.Remove(key) | s.Floats.Remove(key) | s.Strings.Remove(key);

        public static void DeleteAll()
        {
            lock (gate) { store = new Store(); loadedFrom = FilePath; Save(); }
        }

        public static void Save()
        {
            lock (gate)
            {
                var s = S;
                Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
                File.WriteAllText(loadedFrom, JsonSerializer.Serialize(s));
            }
        }
    }
}
