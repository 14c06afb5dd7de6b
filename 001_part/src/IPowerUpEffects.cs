using UnityEngine;

/// <summary>
/// Effects a power-up has on a level. Each power-up declares its own values and
/// GamePowerUpsController combines those of the power-ups in use.
/// </summary>
public interface IPowerUpEffects {
    float EasinessToGetPerfect { get; }
    float SpecialDurationMultiplier { get; }
    float SpecialIncreaseMultiplier { get; }
    float PadSpeedMultiplier { get; }
    int MaxBonusMultiplier { get; }
    int MaxSpecialMultiplier { get; }
    bool OverridesPrecisionTextColor { get; }
    Color PrecisionTextColor { get; }
}
