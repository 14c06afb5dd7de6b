using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a picture from a url on the Image beside it; defaultSprite stays while there is no url or
/// the picture is loading or failed.
/// </summary>
[RequireComponent(typeof(Image))]
public class WebImage : MonoBehaviour
{
    public Sprite defaultSprite;

    private string url;

    /// <summary>
    /// Setting the same url again does nothing; set null first to load it again.
    /// </summary>
    public string Url
    {
        get { return url; }
        set
        {
            if (url == value)
                return;

            url = value;
            Load();
        }
    }

    /// <summary>
    /// Downloads the current url again, bypassing the cache, e.g. after the picture behind it
    /// changed.
    /// </summary>
    public void Reload()
    {
        if (!string.IsNullOrEmpty(url))
            WebImageCache.Remove(url);

        Load();
    }

    private void Load()
    {
        // Looked up on each load, as the url may be set before the object was ever active.
        Image image = GetComponent<Image>();
        image.sprite = defaultSprite;

        if (string.IsNullOrEmpty(url))
            return;

        StartCoroutine(LoadCoroutine(image, url));
    }

    private IEnumerator LoadCoroutine(Image image, string requestedUrl)
    {
        yield return WebImageCache.Load(requestedUrl, sprite => {
            // A url set while this one was loading wins.
            if (sprite != null && requestedUrl == url)
                image.sprite = sprite;
        });
    }
}
