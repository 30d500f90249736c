/*
 * Names four drop rules, from DropAll at 0 to None at 3.
 */
using UnityEngine;

public enum DropType
{
	DropAll,
	LootOnly,
	PotionOnly,
	None
}
