/*
 * Base for one inventory tile. It holds a scale-based visible state, a click handler and the
 * tweens for showing, hiding and pulsing. Awake connects the button and shrinks the tile to scale
 * zero. Start, which runs after the inventory has assigned PowerUp, sets the icon and refreshes
 * the labels. Subclasses supply the label refresh and the about dialog.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using System;
using UnityEngine.UI;
using TMPro;

public abstract class PowerUpsInventoryItem : MonoBehaviour {
    [Header("Interface")]
    public Image image;
    public TextMeshProUGUI countLabel;

    [HideInInspector]
    public PowerUp PowerUp;

    public abstract string PowerUpType { get; }

    bool isVisible;

    UniqueAnimations anims;

    public ItemEvent onClick;

    public bool IsVisible {
        get {
            return isVisible;
        }
    }

    public AnimatedButton Button { get; private set; }

    public bool showAboutOnClick = true;

    protected virtual void Awake() {
        anims = UniqueAnimations.Create(gameObject);

        Button = GetComponent<AnimatedButton>();
        Button.onClick.AddListener(OnButtonClick);

        // Hide returns early when the tile is already hidden, so the flag is set true first; this
        // makes the first Hide(false) actually shrink the tile to zero.
        isVisible = true;
        Hide(false);
    }

    protected virtual void Start() {
        image.sprite = PowerUp.inventorySprite;

        UpdateInterface();
    }

    void OnButtonClick() {
        // The about dialog and the onClick event fire independently, so a listener can be used
        // with or without the dialog.
        if (showAboutOnClick) {
            ShowAboutModal();
        }

        if (onClick != null) {
            onClick.Invoke(this);
        }
    }

    public abstract void UpdateInterface();
    protected abstract void ShowAboutModal();

    public void CallAttention() {
        // Cancels any running show, hide or pulse tween, so the new pulse is the only animation on
        // the tile.
        anims.Reset();

        var seq = DOTween.Sequence();

        seq.Append(transform.DOScale(1.1f, 0.2f)
            .SetEase(Ease.InOutCubic));

        // The labels refresh at the peak of the pulse, between growing to 1.1 and settling back to
        // 1.
        seq.AppendCallback(UpdateInterface);

        seq.Append(transform.DOScale(1f, 0.2f)
            .SetEase(Ease.OutBack));

        anims.Add(seq.Play());
    }

    public void Show(bool animated = true, TweenCallback completion = null) {
        // Show and Hide do nothing when the tile is already in the requested state, and in that
        // case the completion callback is never invoked.
        if (isVisible) return;
        isVisible = true;

        anims.Reset();

        if (animated) {
            anims.Add(transform.DOScale(1f, 0.4f)
                .SetEase(Ease.OutBack)
                .OnComplete(completion));
        } else {
            transform.localScale = Vector3.one;
        }
    }
    
    public void Hide(bool animated = true, TweenCallback completion = null) {
        if (!isVisible) return;
        isVisible = false;

        anims.Reset();

        if (animated) {
            anims.Add(transform.DOScale(0f, 0.4f)
                .SetEase(Ease.InCubic)
                .OnComplete(completion));
        } else {
            transform.localScale = Vector3.zero;
        }
    }

    [Serializable]
    public class ItemEvent : UnityEvent<PowerUpsInventoryItem> { }
}
