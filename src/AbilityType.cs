/*
 * Lists ability identifiers grouped by class, each pinned to an explicit integer from 0 to 32,
 * with None at 0 as the type's default.
 */
using UnityEngine;

public enum AbilityType
{
// WARRIOR
	None 	=   0,
	ShieldPush = 1,
	Whirlwind = 2,
	Vortex = 3,
	Beserk = 4,

// MAGE
	Ignite = 5,  
	AimedFlames = 6, 
	FireSpin = 7,
	FireRain = 8,
	FlashFreeze = 9,
	AimedIce = 10,
	IceSpin = 11,
	IceRain = 12,
	
// ROGUE
	Stealth = 13,	
	StunMine = 14,
	BladeWhirl = 15,
	FlashPowder = 16,
	TrashTalk = 17,

// CLERIC
	GiftOfWarmth = 18,
	GiftOfCold = 19,
	GiftOfAgility = 20,
	GiftOfCourage = 21,

// EXTRAORDINARY ITEMS
	FireSword = 22,
	FireTrail = 23,
	BubbleShield = 24,
	Turtle = 25,
	Venom = 26,
	IceTurret = 27,
	ShardBlast = 28,
	Stomp = 29,
	IncendiaryCurse = 30,
	IceTornado = 31,
	FocusShard = 32,

	/// <summary>
	/// Unlocked sits at 1000, far outside the 0 to 32 range, so it matches no listed ability value.
	/// </summary>
	Unlocked = 1000

}
