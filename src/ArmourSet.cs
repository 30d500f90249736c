/*
 * Names twenty armour sets with explicit values 1 to 20, plus None at 0 as the type's default.
 */
using UnityEngine;

public enum ArmourSet
{
	None = 0,
	Viking = 1,
	GothicBlue = 2,
	GothicRed = 3,
	GothicMetal = 4,
	GothicBlack = 5,
	Dark = 6,
	Emperor = 7,
	Old = 8,
	Wooden = 9,
	WoodenDark = 10,
	Elven = 11,
	Scale = 12,
	BlackStud = 13,
	ElvenRed = 14,
	Leather = 15,
	Chainmail = 16,
	BluePlate = 17,
	Fur = 18,
	LeatherBuckle = 19,
	DarkScale = 20,
}
