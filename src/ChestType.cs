/*
 * Names three chest kinds, Loot through Key, numbered 0 to 2.
 */
using UnityEngine;

public enum ChestType
{
	Loot,
	Potions,
	Key
}
