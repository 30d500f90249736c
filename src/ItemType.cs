/*
 * Names item kinds with explicit values 0 to 28; Item at 0 is the default, and explicit numbers
 * keep each value fixed even if members are moved.
 */
using UnityEngine;

public enum ItemType
{
	Item = 0,
	Weapon = 1,
	Sword = 2,
	Crossbow = 3,
	Axe = 4,
	Club = 5,
	Bow = 6,
	Shield = 7,
	Helmet = 8,
	HairDONOTUSE = 9,
	Chest = 10,
	Shoulders = 11,
	Boots = 12,
	Gloves = 13,
	TimedItem = 14,
	Hammer = 15,
	Spear = 16,
	Greatsword = 17,
	FireStaff = 18,
	FrostStaff = 19,
	Daggers = 20,
	ShortSwords = 21,
	Hatchet = 22,
	Booster = 23,
	DragonRing = 24,
	Shuriken = 25,
	Crystal = 26,
	Wand = 27,
	Tome = 28

}
