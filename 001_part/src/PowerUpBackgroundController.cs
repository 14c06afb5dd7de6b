/*
 * Singleton behaviour that fades a sprite background in and out. Awake registers the instance and
 * makes the background fully transparent. Show sets the sprite, jumps to 1.5 scale and tweens to
 * full size and full opacity over 0.4 s. Hide runs both tweens in reverse.
 */
using UnityEngine;
using DG.Tweening;

public class PowerUpBackgroundController : MonoBehaviour {
    public static PowerUpBackgroundController Instance;

    public SpriteRenderer background;

	void Awake () {
        Instance = this;

        background.color = Color.white.WithAlpha(0f);
	}

    public void Show(Sprite sprite) {
        if (sprite == null) return;

        background.sprite = sprite;

        transform.localScale = Vector3.one * 1.5f;

        transform.DOScale(1f, 0.4f)
            .SetEase(Ease.InOutCubic);

        background.DOFade(1f, 0.4f)
            .SetEase(Ease.OutCubic);
    }
    
    public void Hide() {
        // With no sprite set, nothing has been shown, so there is nothing to fade out.
        if (background.sprite == null) return;

        transform.DOScale(1.5f, 0.4f)
            .SetEase(Ease.InOutCubic);

        background.DOFade(0f, 0.4f)
            .SetEase(Ease.InCubic);
    }

    void OnDestroy() {
        Instance = null;
    }
}
