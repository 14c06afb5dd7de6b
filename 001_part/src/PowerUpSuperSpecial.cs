/*
 * Active power-up that raises the special multiplier cap to 3 and starts the special at once. It
 * gives the special background a red top and an orange bottom, built from 0–255 channel values
 * divided by 255.
 */
using UnityEngine;

public class PowerUpSuperSpecial : PowerUpActive {
    public override int MaxSpecialMultiplier {
        get {
            return 3;
        }
    }

    public override bool ActivatesSpecialImmediately {
        get {
            return true;
        }
    }

    public override Color CustomSpecialBackgroundTop {
        get {
            return new Color(252 / 255f, 17 / 255f, 17 / 255f);
        }
    }

    public override Color CustomSpecialBackgroundBottom {
        get {
            return new Color(228 / 255f, 100 / 255f, 46 / 255f);
        }
    }
}
