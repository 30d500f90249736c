/*
 * Names item modifier kinds with explicit values: None at 0, the Active members 1 to 22, the
 * Passive members 23 to 58, and ShieldRegen at 59. Because every number is pinned, a range test
 * such as value >= 23 && value <= 58 picks out exactly the Passive members, and moving a line does
 * not change any value.
 */
using UnityEngine;

public enum ModifierType
{
	None = 0,

	ActiveDamage			= 1,
	
	ActiveHeal				= 2,
	ActiveFire				= 3,
	ActiveIce				= 4,
	ActiveLightning			= 5,

	ActivePoisonOverTime	= 6,
	ActiveFireOverTime		= 7,
	ActiveLightningOverTime	= 8,
	ActiveStun				= 9,
	ActiveHeavyAttack		= 10,
	
	ActiveSkeletonDamage	= 11,
	ActiveOrcDamage			= 12,
	ActiveRatDamage			= 13,
	ActiveSlugDamage		= 14,

	ActiveFireDamage		= 15,
	ActiveIceDamage			= 16,
	ActiveThresholdExtraDamage = 17,
	ActiveHealthOnKill		= 18,
	ActiveStaminaOnKill		= 19,
	ActiveCritChance		= 20,
	ActiveExplodeOnKill		= 21,
	ActiveAttackSpeedIncrease = 22,


	
	/// <summary>
	/// Passive members start at 23, directly after ActiveAttackSpeedIncrease at 22, leaving no gap
	/// between the two groups.
	/// </summary>
	PassiveThorns			= 23,
	PassiveSpeed			= 24,
	PassiveHealth			= 25,
	PassiveXP				= 26,
	PassiveKnockback		= 27,
	PassiveHeal				= 28,
	PassiveDodge			= 29,
	PassiveDodgeCost		= 30,
	PassiveHealthRestore	= 31,
	PassiveStamina			= 32,
	PassivePoisonResist		= 33,
	PassiveFireResist		= 34,
	PassiveManaRestore		= 35,
	PassiveFireChance		= 36,
	PassiveFreezeChance		= 37,
	PassivePoisonChance		= 38,
	PassiveElectricChance	= 39,
	PassiveExtraFireDamage	= 40,
	PassiveHealthRegenOnShieldBlock = 41,
	PassiveSpearDamage		= 42,
	PassiveSwordDamage		= 43,
	PassiveAxeDamage		= 44,
	PassiveClubDamage		= 45,
	PassiveCrossbowDamage	= 46,
	PassiveGreatswordDamage = 47,
	PassiveHammerDamage		= 48,
	PassiveFireStaffDamage	= 49,
	PassiveFrostStaffDamage	= 50,
	PassiveCrystalDamage	= 51,
	PassiveDaggerDamage		= 52,
	PassiveSpeedInMud		= 53,
	PassiveShortSwordDamage = 54,
	PassiveHatchetDamage    = 55,
    PassiveShurikenDamage   = 56,
   PassiveTomeDamage        = 57,

   PassiveWandsDamage       = 58,

	/// <summary>
	/// ShieldRegen carries neither prefix and follows PassiveWandsDamage at 58.
	/// </summary>
	ShieldRegen				= 59
}
