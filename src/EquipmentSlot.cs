/*
 * Names equipment slots with explicit values 0 to 9; None is default.
 */
using UnityEngine;

public enum EquipmentSlot
{
	None = 0,
	RightHand = 1,
	LeftHand = 2,
	Helmet = 3,
	Shoulders = 4,
	Chest = 5,
	Boots = 6,
	Gloves = 7,
	TimedItem= 8,
	RightHandAlt = 9
}
