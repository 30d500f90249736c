/*
 * Names six hint topics, numbered implicitly 0 to 5 in order.
 */
using UnityEngine;


public enum HintType
{
	MoveIntro,
	CombatIntro,
	MapIntro,
	Inventory,
	Dodging,
	Potions
}
