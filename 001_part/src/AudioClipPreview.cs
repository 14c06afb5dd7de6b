/*
 * Draws a waveform of two audio clips into one sprite, shown by a background image and a
 * foreground image. It also plays both clips together while the foreground fill tracks playback.
 * The texture is twice the rect size and is split into columns of columnWidth plus columnSpacing
 * pixels. Each column's height comes from samples of both clips, averaged and normalized to 0..1.
 * Awake adds both AudioSources and draws flat placeholder columns. Callers then assign clips and
 * call SetNeedsTextureUpdate, and the next Update redraws. Play and Stop keep the sources, the
 * pulsing button tween and the fill in step.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AudioClipPreview : MonoBehaviour {
    public Color waveColor = Color.white;
    public int columnWidth = 4;
    public int columnSpacing = 2;
    public int averageSampleCount = 30;
    public Button playButton;
    public Image background;
    public Image foreground;
    public Sprite playSprite;
    public Sprite stopSprite;

    private RectTransform _rectTransform;
    [HideInInspector]
    public AudioSource backSource;
    [HideInInspector]
    public AudioSource frontSource;
    private bool _wantsUpdate = false;
    private bool _wasPlaying = false;

    private DG.Tweening.Sequence playingAnimation;
    int width {
        get {
            // The pixel size is doubled, so a rect 200 units wide gives a texture 400 pixels wide.
            return (int)_rectTransform.rect.width * 2;
        }
    }
    int height {
        get {
            return (int)_rectTransform.rect.height * 2;
        }
    }

    int columns {
        get {
            // With a width of 400 and 4 + 2 pixels per column, this gives 66 columns, and the last
            // 4 pixels on the right stay empty.
            return width / (columnWidth + columnSpacing);
        }
    }



    // Use this for initialization
    void Awake () {
        _rectTransform = GetComponent<RectTransform>();
        backSource = gameObject.AddComponent<AudioSource>();
        frontSource = gameObject.AddComponent<AudioSource>();
        background.sprite = null;
        foreground.sprite = null;
        float[] placeholderData = CreatePlaceholderData();
        UpdateTexture(placeholderData);
    }

    void Start() {
        foreground.fillAmount = 1;
    }

    public void SetNeedsTextureUpdate() {
        _wantsUpdate = true;
    }

    float[] CreatePlaceholderData() {
        float[] samples = new float[columns];
        for (int i = 0; i < samples.Length; i++) {
            // Each value is 2/height, which draws 2 pixels tall before GenerateTexture raises
            // every column to its 4-pixel minimum.
            samples[i] = (1f / height) * 2f;
        }
        return samples;
    }

    [ContextMenu("Update texture")]
    void UpdateTexture(float[] samples = null) {
        Texture2D texture = GenerateTexture(samples);
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), Vector2.one * 0.5f);
        // The previous waveform, made here too, is destroyed with its texture.
        if (background.sprite != null) {
            Destroy(background.sprite.texture);
            Destroy(background.sprite);
        }
        background.sprite = sprite;
        foreground.sprite = sprite;
    }

    Texture2D GenerateTexture(float[] samples = null) {

        float[] finalSamples;

        if (samples == null) {
            float[] backColumns = CalculateColumnsData(backSource.clip);
            float[] frontColumns = CalculateColumnsData(frontSource.clip);
            // Both arrays have columns entries, so count equals columns. Normalizing the averages
            // lets the loudest column reach full height.
            int count = Mathf.Min(backColumns.Length, frontColumns.Length);
            finalSamples = new float[count];
            for (int i = 0; i < count; i++) {
                finalSamples[i] = (backColumns[i] + frontColumns[i]) * 0.5f;
            }
            NormalizeSamples(finalSamples);
        } else {
            finalSamples = samples;
        }


        Texture2D texture = new Texture2D(width, height);
        Color[] colors = new Color[width * height];
        Color backgroundColor = waveColor;
        // The texture starts as the wave color at zero alpha, so the gaps between columns are
        // transparent.
        backgroundColor.a = 0f;
        for (int i = 0; i < colors.Length; i++) {
            colors[i] = backgroundColor;
        }
        for (int i = 0; i < columns; i++) {
            float progress = finalSamples[i];
            // With a height of 200, a sample of 0.5 draws a column 100 pixels tall, and 0 is
            // raised to 4 pixels.
            int columnHeight = (int) Mathf.Clamp(progress * height, 4, height);
            DrawLine(colors, (columnWidth + columnSpacing) * i, columnHeight);
        }
        texture.SetPixels(colors);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Rescales the samples to 0..1 across their own min and max. For example, 0.2 and 0.6 become 0
    /// and 1. If all samples are equal, range is 0 and every value becomes 0.
    /// </summary>
    void NormalizeSamples(float[] samples) {
        float max = 0;
        float min = 1;
        for (int i = 0; i < samples.Length; i++) {
            float sample = samples[i];
            min = Mathf.Min(min, sample);
            max = Mathf.Max(max, sample);
        }
        float range = max - min;
        for (int i = 0; i < samples.Length; i++) {
            samples[i] = range > 0 ? (samples[i] - min) / range : 0;
        }
    }

    float[] CalculateColumnsData(AudioClip clip) {

        // GetData fills interleaved samples for all channels, so a stereo clip of 1000 frames
        // gives 2000 values.
        float[] allSamples = new float[clip.samples * clip.channels];
        clip.GetData(allSamples, 0);
        float[] columnData = new float[columns];

        for (int i = 0; i < columns; i++) {
            float progress = (float) i / columns;
            // Each column starts at its own share of the buffer. Column 10 of 66 starts about 15%
            // of the way in.
            int sampleStartIndex = (int) (progress * allSamples.Length);
            float sample = CalculateAverageSample(allSamples, sampleStartIndex);
            columnData[i] = sample;
        }
        
        return columnData;
    }

    float CalculateAverageSample(float[] samples, int startIndex) {

        // This is the distance between the starts of two columns. The loop reads
        // averageSampleCount evenly spaced points within that span.
        int differenceFromNext = samples.Length / columns;

        double sum = 0;

        for (int i = 0; i < averageSampleCount; i++) {
            float progress = (float) i / averageSampleCount;
            int index = (int) (startIndex + (progress * differenceFromNext));
            // Points are moved back by half of averageSampleCount and held at zero or above, so
            // the first column never reads a negative index.
            int clampedIndex = Mathf.Max(0, index - averageSampleCount / 2);
            float sample = samples[clampedIndex];
            
            if (sample > 0) {
                // Only positive samples count, and each is divided by the span length. With a span
                // of 100 and 30 points at 0.5, the sum is 0.15. Normalizing later keeps only the
                // relative sizes.
                sum += sample / differenceFromNext;
            }
            
        }
        
        return (float) sum;
    }

    void DrawLine(Color[] colors, int x, int columnHeight) {
        // The column is centered vertically. With a height of 200 and a column of 100, rows 50 to
        // 149 are filled.
        int lineStart = this.height/2 - columnHeight/2;
        int lineEnd = this.height/2 + columnHeight/2;
        for (int i = 0; i < columnWidth; i++) {
            for (int j = lineStart; j < lineEnd; j++) {
                // Pixels are stored row by row, so row j starts at j * width.
                colors[x + i + j * width] = waveColor;
            }
        }
    }

    void Update() {

        if (frontSource.isPlaying) {
            // The fill is frontSource's play position as a fraction of its clip length.
            foreground.fillAmount = frontSource.time / frontSource.clip.length;
        } else if (_wasPlaying) {
            Stop();
        }
        
        if (_wantsUpdate) {
            _wantsUpdate = false;
            // No samples are passed, so the current clips of both sources are read again.
            UpdateTexture();
        }
    }

    public void TogglePlay() {
        if (frontSource.isPlaying) {
            Stop();
        }
        else {
            Play();
        }
    }

    public void Play() {
        _wasPlaying = true;
        backSource.Play();
        frontSource.Play();

        var img = playButton.GetComponent<Image>();
        var fadeOut = Color.white;
        fadeOut.a = 0.4f;

        playingAnimation = DOTween.Sequence();
        playingAnimation.Append(img.DOColor(fadeOut, 0.4f).SetEase(Ease.InOutCubic));
        playingAnimation.Append(img.DOColor(Color.white, 0.4f).SetEase(Ease.InOutCubic));
        playingAnimation.AppendInterval(0.3f);
        // -1 repeats the fade-out and fade-in until Stop kills the sequence.
        playingAnimation.SetLoops(-1);

        DOTween.Play(playingAnimation);

        playButton.GetComponent<Image>().sprite = stopSprite;
    }

    public void Stop() {
        _wasPlaying = false;
        backSource.Stop();
        frontSource.Stop();

        // Killing the tween leaves the button color where the fade stopped, so the color is reset
        // to white below.
        playingAnimation.Kill();
        playingAnimation = null;

        var img = playButton.GetComponent<Image>();
        img.color = Color.white;

        foreground.fillAmount = 1;

        playButton.GetComponent<Image>().sprite = playSprite;

    }

    
}
