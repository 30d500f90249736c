/*
 * Base ability: FireAbility records the caster and sets its blockNextReset flag, and
 * OnFinishedAbility later delays the caster's special attack by 0.5.
 */
using UnityEngine;

public class CharacterAbility : MonoBehaviour {

	public AbilityType abilityType;
	public Transform _transform;
	protected CharController owner;

	public float manaCost = 50f;
	public string abilityName = "UNNAMED ABILITY";
	public string abilityDescription = "DESCRIPTION";
	public Classes requiredClass = Classes.Fighter;
	public string uiSpriteName = string.Empty;

	public virtual void FireAbility (CharController c, bool network) {
		owner = c;
		owner.blockNextReset = true;
		
	}
	
	public virtual void SendNetworkMessage(string eventName) {
		
	}

	public virtual void OnFinishedAbility() {
		// This does nothing unless FireAbility has set owner.
		if (owner != null) owner.DelaySpecialAttackNow(0.5f);
	}
}
