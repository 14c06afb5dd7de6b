/*
 * Drives one on-screen power-up slot during a level. It fetches the power-up for its position,
 * shows or hides itself with scale tweens, and when used locks for the power-up's active duration
 * while a radial overlay drains. Use spends one charge and calls OnStartEffect, which raises
 * onLock. When the overlay tween completes, OnFinishEffect undoes the effect, raises onUnlock and
 * hides the slot if it is spent. The button is enabled only while the slot is visible, unlocked
 * and the game is running, following LevelController's start, pause and resume events.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static AudioManager;

[RequireComponent(typeof(AnimatedButton))]
public class GamePowerUpSlot : MonoBehaviour {
    /// <summary>
    /// Event type that passes the slot itself to listeners such as GamePowerUpsManager.
    /// </summary>
    public class GamePowerUpSlotEvent : UnityEvent<GamePowerUpSlot> { }

    public PowerUpsManager.SlotPosition position;
    public Image image;
    public RectTransform countTag;
    public TextMeshProUGUI countLabel;
    public Image overlay;
    public KeyCode keyCode;

    public GamePowerUpSlotEvent onLock = new GamePowerUpSlotEvent();
    public GamePowerUpSlotEvent onUnlock = new GamePowerUpSlotEvent();

    /// <summary>
    /// When true, the slot can be used only once for this component's lifetime, since alreadyUsed
    /// is never reset, and the count tag is hidden.
    /// </summary>
    public bool singleUse = true;

    public PowerUpActive PowerUp => powerUp;
    public bool IsLocked => isLocked;

    private PowerUpActive powerUp;
    private UniqueAnimations animations;
    private AnimatedButton button;
    private bool isVisible = false;
    private bool isLocked = false;
    /// <summary>
    /// The unlock countdown is kept apart from the show/hide tweens so pausing the game freezes
    /// only the countdown.
    /// </summary>
    private UniqueAnimations unlockingAnimations = null;
    private bool alreadyUsed = false;

    private void Awake() {
        animations = UniqueAnimations.Create(gameObject);
        unlockingAnimations = UniqueAnimations.Create(gameObject);
        button = GetComponent<AnimatedButton>();
        // The button stays disabled until the game-start event, even if the slot is already
        // visible.
        button.enabled = false;

        // The slot starts at zero scale, and Show tweens it up to 1.
        transform.localScale = Vector3.zero;
    }

    private void Start() {
        powerUp = PowerUpsManager.Instance.GetPowerUpAt(position);

        // A position with no power-up deactivates the slot, yet the event subscriptions below are
        // still made.
        if (powerUp == null) {
            gameObject.SetActive(false);
        } else {
            image.sprite = powerUp.managementSprite;

            UpdateLabel();
        }

        countTag.gameObject.SetActive(!singleUse);

        // These subscriptions are removed again in OnDestroy.
        LevelController.Instance.onGameStart += OnGameStart;
        LevelController.Instance.onPause += OnGamePause;
        LevelController.Instance.onResume += OnGameResume;
    }

    private void Update() {

    }

    private void OnGameStart() {
        button.enabled = isVisible && !isLocked;
    }

    private void OnGamePause() {
        // While paused, both the button and the drain of the unlock overlay are frozen.
        button.enabled = false;
        unlockingAnimations.Pause();
    }

    private void OnGameResume() {
        button.enabled = isVisible && !isLocked;
        unlockingAnimations.Resume();
    }

    private void UpdateLabel() {
        // A use count of 3 shows as "3X".
        countLabel.text = powerUp.UseCount.ToString() + "X";
    }

    public void Show() {
        // Show does nothing when the slot is already visible, has no power-up or uses left, the
        // level is calibrating, or a single-use slot has been spent.
        if (isVisible || powerUp == null || powerUp.UseCount <= 0 || LevelController.Instance.IsCalibrating || (singleUse && alreadyUsed))
            return;

        isVisible = true;
        gameObject.SetActive(true);
        animations.Reset();

        animations.Add(transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack));
    }

    public void Hide() {
        if (!isVisible)
            return;

        // Hide only scales the slot to zero; it neither deactivates the GameObject nor changes the
        // button.
        isVisible = false;

        animations.Reset();

        animations.Add(transform.DOScale(0f, 0.3f).SetEase(Ease.OutCubic));

    }

    private void OnStartEffect() {
        if (isLocked || !isVisible) {
            return;
        }

        // The slot is locked first, so a repeated call returns at the guard above.
        isLocked = true;

        overlay.enabled = true;
        button.enabled = false;

        overlay.fillAmount = 1f;
        unlockingAnimations.Reset();
        // The overlay drains from 1 to 0 over activeDuration seconds (10 s for a 10 s power-up),
        // and its completion ends the effect through OnFinishEffect.
        unlockingAnimations.Add(overlay.DOFillAmount(0f, powerUp.activeDuration).SetEase(Ease.InOutSine).OnComplete(OnFinishEffect));

        PowerUpBackgroundController.Instance.Show(powerUp.enabledBackgroundSprite);

        // Slowdown starts only for multipliers below 1, such as 0.5; a value of 1 or more leaves
        // pad speed to the passive totals.
        if (powerUp.PadSpeedMultiplier < 1f) {
            LevelController.Instance.ActivateSlowDown(powerUp.PadSpeedMultiplier);
        }

        onLock?.Invoke(this);
    }

    private void OnFinishEffect() {
        if (!isLocked || !isVisible) {
            return;
        }
        isLocked = false;


        button.enabled = true;
        overlay.enabled = false;

        PowerUpBackgroundController.Instance.Hide();
        // DeactivateSlowDown is called whether or not this power-up started a slowdown.
        LevelController.Instance.DeactivateSlowDown();

        AudioManager.Instance.ForcePlayEffect(BUTTON_CLICK_POSITIVE);

        animations.Reset();
        animations.Add(
            DOTween.Sequence()
            .Append(transform.DOScale(1.1f, 0.1f).SetEase(Ease.InCubic))
            .Append(transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic))
        );
        // Listeners hear the unlock before the hide below, so GamePowerUpsManager's Show finds
        // this slot still visible and leaves it alone.
        onUnlock?.Invoke(this);

        if (singleUse && alreadyUsed)
            Hide();

        // A power-up with no uses left is cleared from its position in PowerUpsManager and the
        // slot is removed from view.
        if (powerUp.UseCount <= 0) {
            button.enabled = false;
            PowerUpsManager.Instance.SetPowerUpAt(position, null);
            Hide();
        }

        // A power-up that started a special also ends it when its effect finishes.
        if (powerUp.ActivatesSpecialImmediately) {
            SpecialManager.Instance.FinishSpecial();
        }

        PerfectComboText.Instance.UpdateMultiplierText();
    }

    public void Use() {
        if (isLocked || !isVisible || (singleUse && alreadyUsed)) {
            return;
        }

        // The charge is spent and the label updated before OnStartEffect, whose onLock makes the
        // manager hide the other slot.
        alreadyUsed = true;
        powerUp.UseCount--;
        UpdateLabel();

        OnStartEffect();
        if (powerUp.ActivatesSpecialImmediately) {
            // The special background colors are set before the special is activated, so activation
            // picks up the power-up's custom top and bottom colors.
            SpecialManager.Instance.powerUpBackground.defaultTopColor = powerUp.CustomSpecialBackgroundTop;
            SpecialManager.Instance.powerUpBackground.defaultBottomColor = powerUp.CustomSpecialBackgroundBottom;

            SpecialManager.Instance.ActivateFromPowerUp(powerUp);
        }

        PerfectComboText.Instance.UpdateMultiplierText();

        PowerUpsManager.Instance.ValidatePowerUp(powerUp, true);
    }

    private void OnDestroy() {
        // LevelController may already be destroyed during teardown, so unsubscribing is skipped in
        // that case.
        if (LevelController.Instance != null) {
            LevelController.Instance.onGameStart -= OnGameStart;
            LevelController.Instance.onPause -= OnGamePause;
            LevelController.Instance.onResume -= OnGameResume;
        }
    }
}
