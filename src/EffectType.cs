/*
 * Names status effects with explicit values 0 to 19; None at 0 is the default, and each number
 * stays fixed even if members move.
 */
using UnityEngine;

public enum EffectType
{	
	None = 0,	
	Fire = 1,
	Ice = 2,
	Lightning = 3,
	Poison = 4,
	Bogged = 5,
	Fugue = 6,
	Silenced = 7,
	Enraged = 8,
	Webbed = 9,
	Flee = 10,
	GiftOfWarmth = 11,
	GiftOfCold = 12,
	GiftOfAgility = 13,
	GiftOfCourage = 14,
	MegaStun = 15,
	Venom = 16,
	IncendiaryCurse = 17,
	Turtle = 18,
	FireLance = 19
}
