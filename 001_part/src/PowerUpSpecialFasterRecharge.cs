/*
 * Passive power-up that raises the special increase multiplier to 1.5.
 */
using UnityEngine;

public class PowerUpSpecialFasterRecharge : PowerUpPassive {
	public override float SpecialIncreaseMultiplier {
		get {
			return 1.5f;
		}
	}
}
