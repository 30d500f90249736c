/*
 * Names keyboard-bindable actions in blank-line groups, numbered implicitly from Interact at 0, so
 * inserting one renumbers every later action.
 */
using UnityEngine;

public enum KBAction
{
	Interact,
		
	AttackLight,
	AttackHeavy,
	AttackMagic,

	DrinkHealth,
	DrinkMana,

	Sprint,
	
	MoveLeft,
	MoveRight,
	MoveUp,
	MoveDown,
		
	TurnLeft,
	TurnRight,

	NavLeft,
	NavRight,

	Inventory,
	Block,
	Pause,
	OpenChat,
	Dodge,

	SnapCamera,

	SpecialAttack1,
	SpecialAttack2,
	SpecialAttack3,
	SpecialAttack4,

	AutoEquipPrimary,
	HotSwapWeapon,

	OnlineOptions
}
