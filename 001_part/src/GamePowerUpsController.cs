/*
 * Combines the effects of the currently enabled power-ups into single values through
 * IPowerUpEffects. The set is the passive power-ups from PowerUpsManager plus the active slot
 * power-up, if one is locked. Each property rebuilds that list on every read, so results follow
 * slot locks immediately.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GamePowerUpsController : MonoBehaviour, IPowerUpEffects {
    public static GamePowerUpsController Instance;

    /// <summary>
    /// Easiness adds up across power-ups and is 0 when none are enabled.
    /// </summary>
    public float EasinessToGetPerfect => EnabledPowerUps
        .Sum(x => x.EasinessToGetPerfect);

    /// <summary>
    /// Multipliers combine by product starting from 1, so 1.5 and 2 give 3, and an empty set gives
    /// 1.
    /// </summary>
    public float SpecialDurationMultiplier => EnabledPowerUps.Select(x => { return x.SpecialDurationMultiplier; }).Aggregate(1f, (a, b) => { return a * b; });
    public float SpecialIncreaseMultiplier => EnabledPowerUps.Select(x => { return x.SpecialIncreaseMultiplier; }).Aggregate(1f, (a, b) => { return a * b; });


    public float PadSpeedMultiplier => EnabledPowerUps.Select(x => { return x.PadSpeedMultiplier; }).Aggregate(1f, (a, b) => { return a * b; });
    /// <summary>
    /// The largest cap among enabled power-ups wins, and DefaultIfEmpty yields 0 when none are
    /// enabled.
    /// </summary>
    public int MaxBonusMultiplier => EnabledPowerUps.Select(x => x.MaxBonusMultiplier).DefaultIfEmpty(0).Max();
    public int MaxSpecialMultiplier => EnabledPowerUps.Select(x => x.MaxSpecialMultiplier).DefaultIfEmpty(0).Max();
    public bool WantsSpecialBackground => EnabledPowerUps.Any(x => x.ActivatesSpecialImmediately);
    public bool OverridesPrecisionTextColor => EnabledPowerUps.Any(x => x.OverridesPrecisionTextColor);
    /// <summary>
    /// First throws when no power-up overrides the color, so read this only after
    /// OverridesPrecisionTextColor returns true.
    /// </summary>
    public Color PrecisionTextColor => EnabledPowerUps.First(x => x.OverridesPrecisionTextColor).PrecisionTextColor;

    /// <summary>
    /// Only the active slot power-up sets the tap color; null means no active power-up.
    /// </summary>
    public Color? ColumnTapColor {
        get {
            PowerUpActive powerUp = GamePowerUpsManager.Instance.GetEnablePowerUp();
            if (powerUp == null)
                return null;

            return powerUp.ColumnTapColor;
        }
    }

    private List<PowerUp> EnabledPowerUps {
        get {
            // The passive list is copied so that adding the active power-up leaves
            // PowerUpsManager's collection untouched.
            List<PowerUp> powerUps = new List<PowerUp>(PowerUpsManager.Instance.EnabledPassivePowerUps);

            PowerUpActive powerUpActive = GamePowerUpsManager.Instance.GetEnablePowerUp();
            if (powerUpActive != null) {
                powerUps.Add(powerUpActive);
            }

            return powerUps;
        }
    }

    private void Awake() {
        Instance = this;
    }

    private void OnDestroy() {
        Instance = null;
    }
}
