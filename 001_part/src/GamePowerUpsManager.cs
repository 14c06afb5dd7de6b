/*
 * Coordinates the left and right power-up slots during a level. It shows both at game start. When
 * one slot locks, it hides the other and raises onPowerUpStart, and on unlock it shows both again
 * and raises onPowerUpFinish. GetEnablePowerUp reports the power-up of the first locked slot,
 * which GamePowerUpsController reads for the active effects.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using DG.Tweening;
public class GamePowerUpsManager : MonoBehaviour {
    public static GamePowerUpsManager Instance;

    public class PowerUpActiveEvent : UnityEvent<PowerUpActive> { }

    public GamePowerUpSlot leftSlot;
    public GamePowerUpSlot rightSlot;

    /// <summary>
    /// NonSerialized keeps these events out of serialization, so each is created by its field
    /// initializer.
    /// </summary>
    [NonSerialized]
    public PowerUpActiveEvent onPowerUpStart = new PowerUpActiveEvent();

    [NonSerialized]
    public PowerUpActiveEvent onPowerUpFinish = new PowerUpActiveEvent();

    private GamePowerUpSlot[] slots;

    private void Awake() {
        Instance = this;

        // Left comes first in this array, so it wins in GetEnablePowerUp if both slots were
        // locked.
        slots = new GamePowerUpSlot[] { leftSlot, rightSlot };

        foreach (var slot in slots) {
            slot.onLock.AddListener(OnStartPowerUp);
            slot.onUnlock.AddListener(OnFinishPowerUp);
        }

        // LevelController.Instance must already exist when this Awake runs.
        LevelController.Instance.onGameStart += OnGameStart;
    }

    public PowerUpActive GetEnablePowerUp() {
        foreach (GamePowerUpSlot slot in slots) {
            if (slot.IsLocked)
                return slot.PowerUp;
        }

        return null;
    }

    private void OnGameStart() {
        // Each slot applies its own checks in Show, so a slot that is empty or spent stays hidden.
        Show();
    }

    public void Show() {
        leftSlot.Show();
        rightSlot.Show();
    }

    public void Hide() {
        leftSlot.Hide();
        rightSlot.Hide();
    }

    private void OnStartPowerUp(GamePowerUpSlot slot) {
        foreach (GamePowerUpSlot currentSlot in slots) {
            if (currentSlot != slot)
                currentSlot.Hide();
        }

        onPowerUpStart.Invoke(slot.PowerUp);
        if (LevelController.Instance.IsMultiplayer) {
            // In multiplayer, the local performance badge also displays the power-up.
            PlayerPerformanceBadge.Main.ActivatePowerUp(slot.PowerUp);
        }
    }

    private void OnFinishPowerUp(GamePowerUpSlot slot) {
        // Showing both slots brings back the one hidden at lock time; the slot that just finished
        // is still visible and passes over its Show.
        Show();
        onPowerUpFinish.Invoke(slot.PowerUp);
    }

    private void OnDestroy() {
        Instance = null;

        if (LevelController.Instance != null)
            LevelController.Instance.onGameStart -= OnGameStart;
    }
}
