/*
 * Draws a stepped progress bar from two horizontally filled images: the foreground fills from the
 * left and the background covers the remainder from the right. Start and inspector edits apply
 * enabledCount/total at once, while changes spotted in Update are tweened in play mode.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class StepperProgress : MonoBehaviour {

    public Image background;
    public Image foreground;

    public int leftMargin;
    public int rightMargin;

    [Range(0, 10)]
    public int enabledCount = 1;
    public int total = 5;
    /// <summary>
    /// Starts at -1 so the first Update sees a change and applies enabledCount.
    /// </summary>
    private int _oldEnabledCount = -1;

    private float progress { get { return enabledCount / (float)total; } }

    private TweenerCore<float, float, FloatOptions> animation;

    void Start()
    {
        ConfigureImages();
        UpdateProgress(false);
    }

    void ConfigureImages()
    {
        ConfigureImage(foreground, true);
        ConfigureImage(background, false);
    }

    void ConfigureImage(Image image, bool startFromleft)
    {
        if(image == null)
            return;

        image.type = Image.Type.Filled;
        image.fillMethod = Image.FillMethod.Horizontal;
        // The foreground fills from the left edge and the background from the right, so together
        // they split the bar.
        image.fillOrigin = startFromleft ? 0 : 1;
    }

    void OnValidate()
    {
        ConfigureImages();
        UpdateProgress(false);
    }

    void Update()
    {
        if (enabledCount != _oldEnabledCount)
        {
            _oldEnabledCount = enabledCount;
            UpdateProgress(true);
        }
    }

	void UpdateProgress(bool animated= true) {
        if(background == null || foreground == null)
            return;

        // Kills any running tween so that two tweens never write the fills at once.
        if(animation != null)
        {
            animation.Kill();
            animation = null;
        }

        RectTransform rectTransform = GetComponent<RectTransform>();
        float rectWidth = rectTransform.rect.width;
        // The margins map progress into a smaller range. The left margin sets the minimum and the
        // right margin sets the maximum. For example, a width of 200 with both margins at 20 maps 0
        // to 1 onto 0.1 to 0.9.
        float progressMin = (float)this.leftMargin / rectWidth;
        float progressMax = 1 - (float)this.rightMargin / rectWidth;
        // Continuing that example, 2 of 5 steps gives 0.1 + 0.8 * 0.4 = 0.42.
        float viewportProgress = Mathf.Lerp(progressMin, progressMax, this.progress);

        if(Application.isPlaying && animated)
        {
            AnimateProgress(viewportProgress);
        }
        else
        {
            foreground.fillAmount = viewportProgress;
            // Both fills sum to 1, here and in the tween, so the two images meet at a single
            // point.
            background.fillAmount = 1 - viewportProgress;
        }
    }

    void AnimateProgress(float progress)
    {
        // Tweens from the current foreground fill over 0.3 s, updating both images at each step.
        animation = DOTween.To(() => foreground.fillAmount, (float val) =>
        {
            foreground.fillAmount = val;
            background.fillAmount = 1 - val;
        }, progress, 0.3f).SetEase(Ease.OutCubic);
        animation.Play();
    }
}
