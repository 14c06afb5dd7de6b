// Stand-in for UnityEngine's Resources (loads from the folder Player.ResourcesPath: text files as TextAsset, JSON into ScriptableObjects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        static Resources() { Player.Resetting += cache.Clear; }

        public static T Load<T>(string path) where T : Object => Find(path, typeof(T)) as T;
        public static Object Load(string path) => Find(path, typeof(Object));

        static Object Find(string path, Type type)
        {
            string root = Player.ResourcesPath;
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(path)) return null;
            string rel = path.Replace('\\', '/').Trim('/');
            string dir = Path.Combine(root, Path.GetDirectoryName(rel) ?? "");
            string name = Path.GetFileName(rel);
            if (!Directory.Exists(dir)) return null;
            bool so = typeof(ScriptableObject).IsAssignableFrom(type);
            string file = Directory.GetFiles(dir)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => so && f.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? 0 : 1).ThenBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
            if (file == null) return null;
            if (cache.TryGetValue((file, type), out var hit) && hit != null) return hit;
            Object made = null;
            if (so && !type.IsAbstract)
            {
                made = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), made);
            }
            else if (type.IsAssignableFrom(typeof(TextAsset))) made = new TextAsset(File.ReadAllBytes(file));
            // Only ScriptableObjects (from JSON) and TextAssets are made, so Unity types such as
            // Texture2D, Sprite, AudioClip or prefabs give null in this stub.
            if (made == null) return null;
            made.name = name;
            return cache[(file, type)] = made;
        }
    }
}
