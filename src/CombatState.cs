/*
 * Names two combat states; Holding is 0 and thus the default.
 */
using UnityEngine;

public enum CombatState
{
	Holding,
	Attacking
}
