/*
 * Spins a vertical reel of three images spaced one image height apart, cycling shuffled sprites
 * until it is told which picture to land on. Start places the reel at rest at a random offset.
 * StartRandomization sets every image to the default sprite and lets Update accelerate the shared
 * offset. StopRandomization loads the given URL into the lowest image and sets a target offset
 * that Update eases toward, which brings that image to y 0. A spin sound plays each time an image
 * wraps and once when the reel settles.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MPRandomizationController : MonoBehaviour
{
    public Sprite defaultSprite;
    public Sprite[] sprites;
    [SerializeField] float offset;
    public float acceleration = 100;
    public float maxSpeed = 100;
    public float stopSmoothness = 10;
    public bool startsWithFullSpeed = true;
    [NonSerialized] public bool playsEffect = true;

    private float speed;
    private Image[] images;
    private Vector2 imageSize;
    private bool isStopping;
    private float stopOffset;
    private bool randomizationStarted;
    private int randomSpriteIndex;
    private bool stopEffectWasPlayed;

    void Start()
    {
        isStopping = true;
        var rectTransform = (RectTransform)transform;
        imageSize = rectTransform.rect.size;
        sprites = sprites.OrderBy(x => UnityEngine.Random.value).ToArray();
        // The offset falls within three image heights. Setting stopOffset to the same value keeps
        // the reel at rest until spinning starts.
        offset = UnityEngine.Random.Range(0, imageSize.y * 3);
        stopOffset = offset;
        CreateImages();
    }

    void CreateImages()
    {
        var totalImages = 3;
        images = new Image[totalImages];
        for (var i = 0; i < images.Length; i++)
        {
            images[i] = CreateImage(i);
        }
    }

    Sprite GetRandomSprite()
    {
        // Steps through the shuffled array rather than drawing a new random sprite, starting from
        // index 1. An empty array would make the modulo fail.
        randomSpriteIndex = (randomSpriteIndex + 1) % sprites.Length;
        return sprites[randomSpriteIndex];
    }

    Image CreateImage(int index)
    {
        var go = new GameObject("Image " + index);
        var image = go.AddComponent<Image>();
        go.transform.MoveToParentAndReset(transform);
        var rectTransform = ((RectTransform)transform);
        image.sprite = GetRandomSprite();
        image.rectTransform.sizeDelta = rectTransform.rect.size;
        image.rectTransform.localPosition = Vector3.forward;
        return image;
    }

    void Update()
    {
        if (!isStopping)
        {
            speed = Mathf.Min(speed + acceleration * Time.deltaTime, maxSpeed);
            offset += speed * Time.deltaTime;
        }
        else
        {
            // Lerping by deltaTime times stopSmoothness closes a fixed share of the gap each
            // frame, so the reel slows as it nears the target.
            offset = Mathf.Lerp(offset, stopOffset, Time.deltaTime * stopSmoothness);
            // Within 10 units of the target the settle sound plays once, and only after a spin has
            // started.
            if (Mathf.Abs(offset - stopOffset) <= 10 && !stopEffectWasPlayed && randomizationStarted)
            {
                if (playsEffect)
                {
                    AudioManager.Instance.ForcePlayEffect(AudioManager.SPIN_WHEEL);
                }
                stopEffectWasPlayed = true;
            }
        }

        for (int i = 0; i < images.Length; i++)
        {
            UpdateImage(i, images[i], offset + (i * imageSize.y));
        }
    }

    void UpdateImage(int index, Image image, float offset)
    {
        // Example with height 100: min is 200 and max is 300, which wraps every offset into [-200,
        // 100). An offset of 250 gives Repeat(450, 300) - 200 = -50.
        var min = imageSize.y * (images.Length - 1);
        var max = imageSize.y * images.Length;
        var position = Mathf.Repeat(offset + min, max) - min;
        var p = image.rectTransform.localPosition;
        // A move of a full image height or more in one frame means the image wrapped from one end
        // of the reel to the other.
        var soundShouldPlay = Mathf.Abs(p.y - position) >= imageSize.y;
        if (soundShouldPlay)
        {
            // The first placing of the images after Start is no spin: it stays silent.
            if (playsEffect && randomizationStarted)
            {
                AudioManager.Instance.ForcePlayEffect(AudioManager.SPIN_WHEEL);
            }
            // While stopping, sprites are kept, so the image receiving the web picture is not
            // overwritten.
            if (!isStopping)
            {
                image.sprite = GetRandomSprite();
            }
        }

        p.y = position;
        image.rectTransform.localPosition = p;
    }

    public void StartRandomization()
    {
        randomizationStarted = true;
        if (startsWithFullSpeed)
        {
            speed = maxSpeed;
        }
        foreach (var image in images)
        {
            image.sprite = defaultSprite;
        }
        isStopping = false;
        // Folds the offset back into one reel length, [0, 300) for height 100, so it stays small
        // while spinning.
        offset = Mathf.Repeat(offset, imageSize.y * images.Length);
    }

    public void StopRandomization(string imageUrl)
    {
        // Getting image
        var image = GetLastImage();
        var webImage = image.gameObject.AddComponent<WebImage>();
        webImage.defaultSprite = defaultSprite;
        webImage.Url = imageUrl;

        isStopping = true;
        var index = Array.IndexOf(images, image);
        // Subtracting the image's current y makes that image end at 0. Example: an offset of 1000
        // and y of -180 give a target of 1180, so the reel moves 180 more units forward.
        stopOffset = offset - image.transform.localPosition.y;
    }

    Image GetLastImage()
    {
        return images.OrderBy(x => x.rectTransform.localPosition.y).First();
    }
}
