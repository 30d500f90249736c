/*
 * Names four enemy kinds; MELEE, at 0, is the default value.
 */
using UnityEngine;

public enum EnemyType
{
	MELEE,
	RANGED,
	MINIBOSS,
	STATIC
}
