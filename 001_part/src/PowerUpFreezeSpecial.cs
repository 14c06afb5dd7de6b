/*
 * Passive power-up that makes the special last 1.5 times as long.
 */
using UnityEngine;

public class PowerUpFreezeSpecial : PowerUpPassive {
    public override float SpecialDurationMultiplier {
        get {
            return 1.5f;
        }
    }
}
