using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// One falling tile of a level (or a coin). PadsManager places it from its tile's time and the
/// music time, and hides it once it is pressed or missed.
/// </summary>
public class Pad : MonoBehaviour
{
    /// <summary>
    /// The tile colours, in the order of the sprites; a level stores them lower-cased.
    /// </summary>
    public enum Style
    {
        Blue,
        Green,
        Orange,
        Pink
    }

    public SpriteRenderer spriteRenderer;
    /// <summary>
    /// One sprite per Style, in the Style order.
    /// </summary>
    public Sprite[] styleSprites;
    public Sprite coinSprite;
    /// <summary>
    /// Shown over the pad while the special runs.
    /// </summary>
    public GameObject highlight;

    [NonSerialized]
    public int column;
    [NonSerialized]
    public TileData tileData;

    public Action<Pad> onPress;

    private bool isPressed;
    private PadHitPrecision precision;
    private UniqueAnimations animations;

    /// <summary>
    /// Seconds until the pad reaches the hit line: positive before it, negative once it has passed.
    /// </summary>
    public float TimeToPerfect
    {
        get { return tileData.time - LevelController.Instance.MusicTime; }
    }

    public bool IsPressed
    {
        get { return isPressed; }
    }

    /// <summary>
    /// The grade of the press; null for a missed pad or a coin.
    /// </summary>
    public PadHitPrecision Precision
    {
        get { return precision; }
    }

    public bool Highlighted
    {
        set { highlight.SetActive(value); }
    }

    void Awake()
    {
        animations = UniqueAnimations.Create(gameObject);
    }

    public void Setup(TileData tile, bool highlighted)
    {
        tileData = tile;
        column = tile.column;
        isPressed = false;
        precision = null;

        // An unknown colour gives Blue, the first style.
        Style style;
        Enum.TryParse(tile.color, true, out style);

        animations.Reset();
        spriteRenderer.sprite = tile.isCoin ? coinSprite : styleSprites[(int)style];
        spriteRenderer.color = Color.white;
        Highlighted = highlighted;
    }

    public void Press(PadHitPrecision precision)
    {
        isPressed = true;
        this.precision = precision;

        if (onPress != null)
            onPress(this);
    }

    /// <summary>
    /// A pressed pad pops and fades; a missed one only fades. onComplete runs when it is gone.
    /// </summary>
    public void Hide(Action onComplete)
    {
        Highlighted = false;
        animations.Reset();

        float scale = transform.localScale.x;
        var sequence = DOTween.Sequence();
        if (isPressed)
            sequence.Append(transform.DOScale(scale * 1.3f, 0.15f).SetEase(Ease.OutCubic));
        sequence.Join(spriteRenderer.DOFade(0f, isPressed ? 0.15f : 0.3f));
        sequence.OnComplete(() => onComplete());

        animations.Add(sequence);
    }
}
