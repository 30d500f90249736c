/*
 * Names four gamepad image sets valued 0 to 3; Generic is default.
 */
using UnityEngine;


public enum GamePadImages
{
	Generic = 0,
	Xbox = 1,
	DS4 = 2,
	DS3 = 3
}
