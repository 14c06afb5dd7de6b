using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Downloaded pictures by url: sprites in memory for this session, the downloaded bytes on disk
/// under the temporary cache folder for later sessions.
/// </summary>
public static class WebImageCache
{
    private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    // Loads on their way, so images asking for the same url at once share one download.
    private static Dictionary<string, WWW> loads = new Dictionary<string, WWW>();

    private static string CacheDirectory
    {
        get { return Application.temporaryCachePath + "/WebImages"; }
    }

    public static void Init()
    {
        Directory.CreateDirectory(CacheDirectory);
    }

    private static string FilePath(string url)
    {
        using (var md5 = MD5.Create())
        {
            return CacheDirectory + "/" + BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "");
        }
    }

    public static Sprite Get(string url)
    {
        Sprite sprite;
        return sprites.TryGetValue(url, out sprite) ? sprite : null;
    }

    /// <summary>
    /// Forgets the picture, so the next load downloads it again.
    /// </summary>
    public static void Remove(string url)
    {
        sprites.Remove(url);
        loads.Remove(url);
        string path = FilePath(url);
        if (File.Exists(path))
            File.Delete(path);
    }

    /// <summary>
    /// Calls back with the sprite, or null when the picture could not be loaded.
    /// </summary>
    public static IEnumerator Load(string url, Action<Sprite> result)
    {
        Sprite sprite = Get(url);
        if (sprite != null)
        {
            result(sprite);
            yield break;
        }

        string path = FilePath(url);
        bool isCached = File.Exists(path);

        WWW www;
        if (!loads.TryGetValue(url, out www))
        {
            www = new WWW(isCached ? "file://" + path : url);
            loads[url] = www;
        }
        yield return www;
        loads.Remove(url);

        // An image sharing the download may have made the sprite already.
        sprite = Get(url);
        if (sprite != null)
        {
            result(sprite);
            yield break;
        }

        Texture2D texture = new Texture2D(2, 2);
        if (!string.IsNullOrEmpty(www.error) || !texture.LoadImage(www.bytes))
        {
            result(null);
            yield break;
        }

        if (!isCached)
        {
            Directory.CreateDirectory(CacheDirectory);
            File.WriteAllBytes(path, www.bytes);
        }

        sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
        sprites[url] = sprite;
        result(sprite);
    }
}
