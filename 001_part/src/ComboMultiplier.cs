/*
 * Animates a TextMeshPro label that shows the BonusManager multiplier. AnimateNext slides the
 * label out and back in, swapping its text at the turn through UpdateSprite, and UpdateScale grows
 * the label as progress toward the next step rises.
 */
using DG.Tweening;
using UnityEngine;

public class ComboMultiplier : MonoBehaviour
{
    private TMPro.TextMeshPro label;

    private Sequence nextAnimation;

    private float animationOffset = 10;

    private float minScale;

    public TMPro.TextMeshPro Label
    {
        get { return label; }
    }

    private void Awake()
    {
        label = GetComponent<TMPro.TextMeshPro>();
    }

    /// <summary>
    /// Kills any earlier sequence, then slides right 10 units over 0.3 s, updates the text, jumps
    /// almost instantly to -10 and slides back to 0. The label seems to leave to the right and come
    /// back from the left.
    /// </summary>
    public void AnimateNext()
    {
        if (nextAnimation != null)
            nextAnimation.Kill(false);

        var animation = DOTween.Sequence();

        animation.Append(transform.DOLocalMoveX(animationOffset, 0.3f).SetEase(Ease.InCubic));
        animation.AppendCallback(UpdateSprite);
        animation.Append(transform.DOLocalMoveX(-animationOffset, 0.0001f));
        animation.Append(transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutCubic));

        nextAnimation = animation;
    }

    public void UpdateSprite()
    {
        var multiplier = BonusManager.Instance.Multiplier;

        // A multiplier of 1 leaves the text and scale unchanged. Any other value resets minScale
        // so the new step can start small.
        if (multiplier != 1)
        {
            minScale = 0;
            label.text = $"{multiplier}X";

            UpdateScale();
        }
    }

    public void UpdateScale()
    {
        var bonusManager = BonusManager.Instance;
        // Gives progress within the current step. With scoreToIncreaseMultiplier 10 and
        // PerfectScore 23, 3 / 9 is about 0.33, which lerps to a scale of about 0.87.
        var lerp = (bonusManager.PerfectScore % bonusManager.scoreToIncreaseMultiplier) / ((float) bonusManager.scoreToIncreaseMultiplier - 1);

        var s = 1f;
        if (!BonusManager.Instance.IsMultiplierMax)
        {
            s = Mathf.Lerp(0.8f, 1, lerp);
            // minScale stops the label from shrinking until UpdateSprite resets it.
            s = Mathf.Max(minScale, s);
            minScale = s;
        }

        transform.localScale = Vector3.one * s;
    }

    [System.Serializable]
    public class MultiplierSprite
    {
        public int multiplier;
        public Sprite sprite;
    }
}
