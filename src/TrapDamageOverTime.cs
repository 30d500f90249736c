/*
 * Trap that gives a timed effect of a chosen type, whose strength is the target's start health
 * times damageAmount.
 */
using UnityEngine;

public class TrapDamageOverTime : TrapBase {
	public float effectDuration = 2f;
	public EffectType effectType = EffectType.Poison;

	public override bool AppliesEffect() {
		return true;
	}

	public override Effect GetEffect(CharController controller) {
		Effect effect = new Effect(effectDuration, effectType, (float)controller.startHealth * damageAmount);
		return effect;
	}
}
