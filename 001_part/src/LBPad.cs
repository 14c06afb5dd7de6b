/*
 * Shows a grid pad as one of four colored sprites or an empty sprite, can loop a fade-in/fade-out
 * highlight over it, and converts its grid place and color to and from tile data. Setting Style or
 * IsEmpty redraws the sprite at once through UpdateContent. SetColor maps a color string to a
 * style and then marks the pad filled. Beat and Position split line into groups of eight.
 */
using UnityEngine;
using DG.Tweening;

public class LBPad : MonoBehaviour {
  private Pad.Style _style;

  [SerializeField]
  private SpriteRenderer blinkSprite;

  private Sequence blinkAnimation;
  private SpriteRenderer spriteRenderer;

  public Sprite emptySprite;
  public Sprite greenSprite;
  public Sprite blueSprite;
  public Sprite pinkSprite;
  public Sprite orangeSprite;

  [HideInInspector]
  public int line;
  [HideInInspector]
  public int column;

  private bool isEmpty = true;

  public Pad.Style Style {
    get {
      return _style;
    }
    set {
      _style = value;
      UpdateContent();
    }
  }

  public bool IsEmpty {
    get {
      return isEmpty;
    }
    set {
      isEmpty = value;
      UpdateContent();
    }
  }

  /// <summary>
  /// A null sequence means not blinking, so turning blinking on while already on, or off while
  /// already off, does nothing.
  /// </summary>
  public bool IsBlinking {
    get {
      return blinkAnimation != null;
    }
    set {
      if (value && blinkAnimation == null) {
        blinkSprite.enabled = true;
        // Starting at alpha 0 makes each first cycle fade in from invisible.
        blinkSprite.color = blinkSprite.color.WithAlpha(0);
        blinkAnimation = DOTween.Sequence();
        blinkAnimation.Append(blinkSprite.DOFade(1, 0.3f));
        blinkAnimation.AppendInterval(0.2f);
        blinkAnimation.Append(blinkSprite.DOFade(0, 0.3f));
        // One cycle lasts 0.8 s (0.3 s fade in, 0.2 s hold, 0.3 s fade out), and -1 repeats it
        // until Kill.
        blinkAnimation.SetLoops(-1);
      }

      if (!value && blinkAnimation != null) {
        blinkSprite.enabled = false;
        blinkAnimation.Kill();
        blinkAnimation = null;
      }
    }
  }

  // Retourne le temps auquel la case apparait dans la playlist
  public int Beat {
    get {
      return line / 8 + 1;
    }
  }

  public int Position {
    get {
      return line % 8;
    }
  }

  private void Awake() {
    // The Style and IsEmpty setters draw through this renderer, so they need Awake to have run
    // first.
    spriteRenderer = GetComponent<SpriteRenderer>();
  }

  public TileData CreateTileData() {
    TileData data = new TileData();
    data.beat = Beat;
    data.column = column;
    data.position = Position;
    switch (Style) {
      // Il y a une différence entre le message ws des tuiles, et la position
      // sur la grille de sprite. Il faut donc faire la conversion ici.
      case Pad.Style.Blue:
        data.color = "blue";
        break;
      case Pad.Style.Green:
        data.color = "green";
        break;
      case Pad.Style.Orange:
        data.color = "orange";
        break;
      case Pad.Style.Pink:
        data.color = "pink";
        break;
      // Any other style value is sent as "blue".
      default:
        data.color = "blue";
        break;
    }
    return data;
  }

  /// <summary>
  /// An unknown string keeps the current style but still marks the pad filled.
  /// </summary>
  public void SetColor(string color) {
    switch (color) {
      case "blue":
        Style = Pad.Style.Blue;
        break;
      case "orange":
        Style = Pad.Style.Orange;
        break;
      case "pink":
        Style = Pad.Style.Pink;
        break;
      case "green":
        Style = Pad.Style.Green;
        break;
    }
    IsEmpty = false;
  }

  private void UpdateContent() {
    // Empty takes priority, so the style is kept while the pad shows the empty sprite.
    if (isEmpty) {
      spriteRenderer.sprite = emptySprite;
      return;
    }
    switch (Style) {
      case Pad.Style.Blue:
        spriteRenderer.sprite = blueSprite;
        break;
      case Pad.Style.Orange:
        spriteRenderer.sprite = orangeSprite;
        break;
      case Pad.Style.Pink:
        spriteRenderer.sprite = pinkSprite;
        break;
      case Pad.Style.Green:
        spriteRenderer.sprite = greenSprite;
        break;
    }
  }
}
