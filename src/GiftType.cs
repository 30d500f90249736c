/*
 * Names eight gift kinds, numbered implicitly 0 to 7 in order.
 */
using UnityEngine;

public enum GiftType
{
	RareItem,
	ExtraordinaryItem,
	LegendaryItem,
	BagSlot,
	StatPoint,
	ThreeDragonTickets,
	HealthIncrease,
	StaminaIncrease

}
