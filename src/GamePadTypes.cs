/*
 * Names gamepad models per platform with explicit values 0 to 13, DS4_PS4 last at 13 and None as
 * the default.
 */
using UnityEngine;


public enum GamePadTypes
{
	None = 0,
	XBox360_WIN = 1,
	XBox360_OSX = 2,
	XBox360_LIN = 3,
	DS4_WIN = 4,
	DS4_OSX = 5,
	DS4_LIN = 6,
	DS3_WIN = 7,
	DS3_OSX = 8,
	DS3_LIN = 9,
	GEN_WIN = 10,
	GEN_OSX = 11,
	GEN_LIN = 12,
	DS4_PS4 = 13
}
