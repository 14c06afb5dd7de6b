/*
 * Active power-up that halves the pad speed multiplier.
 */
using UnityEngine;

public class PowerUpSlowPads : PowerUpActive {
	public override float PadSpeedMultiplier {
		get {
			return 0.5f;
		}
	}

}
