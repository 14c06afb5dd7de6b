/*
 * Active power-up that raises the easiness of getting a perfect to 1, forces white precision text
 * and gives column taps a fixed color parsed from a hex string.
 */
using UnityEngine;

public class PowerUpAlwaysPerfect : PowerUpActive {
    public override float EasinessToGetPerfect {
        get {
            return 1f;
        }
    }

    public override bool OverridesPrecisionTextColor {
        get {
            return true;
        }
    }

    public override Color PrecisionTextColor {
        get {
            return Color.white;
        }
    }

    public override Color? ColumnTapColor {
        get {
            return "00f9d0".FromHex();
        }
    }

}
