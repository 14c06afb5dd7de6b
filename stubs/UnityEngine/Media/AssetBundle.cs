// Stand-in for UnityEngine's AssetBundle (a zip file whose entries are the assets by name: text -> TextAsset, WAV/MP3 -> AudioClip;
// the zip's comment, when set, is the name the bundle was built with, else the file name is).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        Dictionary<string, byte[]> entries;
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        static AssetBundle() { Player.Resetting += loaded.Clear; }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loaded.ToArray();

        public static AssetBundle LoadFromFile(string path) => Open(path, ReadZip(path));

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var req = new AssetBundleCreateRequest();
            Task.Run(() => ReadZip(path)).ContinueWith(t => Player.RunOnMainThread(() =>
            {
                req.assetBundle = Open(path, t.Result);
                req.SetDone();
            }));
            return req;
        }

        static (Dictionary<string, byte[]>, string) ReadZip(string path)
        {
            try
            {
                using var zip = ZipFile.OpenRead(path);
                var d = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
                foreach (var e in zip.Entries.Where(e => e.Name.Length > 0))
                {
                    using var s = e.Open();
                    var ms = new MemoryStream();
                    s.CopyTo(ms);
                    d[e.FullName] = ms.ToArray();
                }
                return (d, zip.Comment);
            }
            catch (Exception) { return (null, null); }
        }

        static AssetBundle Open(string path, (Dictionary<string, byte[]> entries, string comment) zip)
        {
            var entries = zip.entries;
            string name = string.IsNullOrEmpty(zip.comment) ? Path.GetFileName(path) : zip.comment;
            if (entries == null) { Debug.LogError("Unable to open archive file: " + path); return null; }
            if (loaded.Any(b => b.name == name))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { name = name, entries = entries };
            loaded.Add(bundle);
            return bundle;
        }

        string Entry(string asset)
        {
            if (entries == null || asset == null) return null;
            return entries.Keys.FirstOrDefault(k => string.Equals(k, asset, StringComparison.OrdinalIgnoreCase))
                ?? entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileName(k), asset, StringComparison.OrdinalIgnoreCase))
                ?? entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), asset, StringComparison.OrdinalIgnoreCase));
        }

        static bool WantsAudio(Type t, byte[] b) => t == typeof(AudioClip) || t == typeof(Object) && AudioClip.IsAudio(b);

        Object Cached(string key, Type t) => key != null && assets.TryGetValue(key, out var o) && o != null && t.IsInstanceOfType(o) ? o : null;

        Object Store(string key, Type t, Object o)
        {
            if (o == null || !t.IsInstanceOfType(o)) return null;
            return assets[key] = o;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        Object LoadAsset(string name, Type t)
        {
            string key = Entry(name);
            if (key == null) return null;
            var hit = Cached(key, t);
            if (hit != null) return hit;
            byte[] b = entries[key];
            string asset = Path.GetFileNameWithoutExtension(key);
            if (WantsAudio(t, b)) return Store(key, t, AudioClip.FromBytes(asset, b));
            if (t.IsAssignableFrom(typeof(TextAsset))) return Store(key, t, new TextAsset(b) { name = asset });
            // Only audio and TextAsset are built here, so requests for textures, sprites, prefabs
            // and other types give null, unlike Unity, which loads any asset type stored in the
            // bundle; an entry that is not WAV or MP3 and is asked for as Object comes back as a
            // TextAsset, even if it holds an image.
            return null;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var req = new AssetBundleRequest();
            string key = Entry(name);
            if (key == null || Cached(key, typeof(T)) != null || !WantsAudio(typeof(T), entries[key]))
            {
                Player.RunOnMainThread(() => { req.asset = LoadAsset(name, typeof(T)); req.SetDone(); });
                return req;
            }
            byte[] b = entries[key];
            Task.Run(() => AudioClip.Decode(b)).ContinueWith(t => Player.RunOnMainThread(() =>
            {
                req.asset = Cached(key, typeof(T)) ?? Store(key, typeof(T), AudioClip.FromPcm(Path.GetFileNameWithoutExtension(key), t.Result));
                req.SetDone();
            }));
            return req;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (var o in assets.Values) if (o != null) DestroyImmediate(o);
            assets.Clear();
            entries = null;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
