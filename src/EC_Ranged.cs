using UnityEngine;

public class EC_Ranged : EnemyController {
	bool cachedOk;

	float runChance = 0.9f;

	// Designer override, if we detect that there are obstructions from the target's position, force ranged-types to use melee attacks.
	protected override void State_Attacking() {
		bool forceMelee = false;
		// Are we already inside our attack range, but can't hit target
		if (!attacking && targetController != null && rangeFromTarget < meleeAttackRange) {

			// Decide wich combat type we will use, will try both if can
			if (Random.Range(0f, 1f) < runChance) {
				if (combatType == CombatType.Melee) {
					combatType = CombatType.Ranged;
					UpdateWeaponVisuals();
				}

				running = true;
				SwitchAIState(EnemyStates.Fleeing);
			} else {
				forceMelee = true;
				if (combatType == CombatType.Ranged) {
					combatType = CombatType.Melee;
					UpdateWeaponVisuals();
				}
			}

			// Chance of running gradually decreases
			runChance *= 0.5f;
			if (runChance < 0.1f) runChance = 0f;

			// After choosing flight, the base attack is skipped this frame; melee falls through to
			// it.
			if (!forceMelee) return;
		}
		else if (targetController != null && rangeFromTarget > rangedAttackRange) {
			bool canReachTarget = false;
			Vector3 p = targetController.GetTargetPosition(out canReachTarget);
			// If the target is out of ranged reach and unreachable, the base attack logic runs
			// instead.
			if (canReachTarget) {
				WalkTo (p);
				return;
			}
		}

		base.State_Attacking ();
	}

	protected override void State_Fleeing() {
		
		if (path == null && !fetchingPath) {
			// Setting the fail time 2 seconds back lets the flee path request run right away.
			nextPathFailTime = Time.time - 2f;
			GetFleePath();
		}

		if (path != null) { 

			if (pathIndex < pathLength - 1) {
				FollowPath (moveMulti, out moved);

				if (targetController != null) {
					// Fleeing longer than 4 seconds gives up and turns to melee.
					if (timeInCurrentState > 4f) {
						if (combatType == CombatType.Ranged) {
							combatType = CombatType.Melee;
							UpdateWeaponVisuals();
						}

						moved = false;
						SwitchAIState(EnemyStates.Attacking);
					}
					else if (rangeFromTarget > meleeAttackRange * 3f) {
						if (combatType == CombatType.Melee) {
							combatType = CombatType.Ranged;
							UpdateWeaponVisuals();
						}

						moved = false;
						SwitchAIState(EnemyStates.Attacking);
					}
				}
			} else if (!fetchingPath) {
				if (targetController != null) {
					if (combatType == CombatType.Melee) {
						combatType = CombatType.Ranged;
						UpdateWeaponVisuals();
					}
					
					moved = false;
					SwitchAIState(EnemyStates.Attacking);
				} else if (waitTimer > 0) {
					waitTimer -= Time.deltaTime;
					moved = false;
				} else {
					waitTimer = Random.Range(1f, 3f);
					GetFleePath();
				}
			}
		}
	}
}
