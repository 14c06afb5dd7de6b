using System.IO;
using UnityEngine;

/// <summary>
/// Keeps JsonUtility-serializable objects, one file per key under the persistent data folder.
/// </summary>
public static class Persistor
{
    private static string PathFor(string key)
    {
        return Path.Combine(Application.persistentDataPath, key + ".json");
    }

    public static void Persist(string key, object value)
    {
        // The folder may be gone after a reset wiped persistent storage.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(PathFor(key), JsonUtility.ToJson(value));
    }

    /// <summary>
    /// Returns null (the type's default) when nothing is saved under the key.
    /// </summary>
    public static T Restore<T>(string key)
    {
        string path = PathFor(key);
        if (!File.Exists(path))
            return default(T);

        return JsonUtility.FromJson<T>(File.ReadAllText(path));
    }

    public static void Delete(string key)
    {
        string path = PathFor(key);
        if (File.Exists(path))
            File.Delete(path);
    }
}
