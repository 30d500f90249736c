/*
 * Names twenty-two gamepad buttons and groups, numbered implicitly from A at 0.
 */
using UnityEngine;

public enum GamePadInput
{
	A,
	B,
	X,
	Y,
	DPAD,
	DPAD_U,
	DPAD_D,
	DPAD_L,
	DPAD_R,
	START,
	BACK,
	BUMPERS,
	LB,
	RB,
	LEFTSTICK,
	RIGHTSTICK,
	XBOX,
	DPAD_LR,
	DPAD_UD,
	LT,
	RT,
	TRIGGERS
}
