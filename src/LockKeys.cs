/*
 * Names five key colours plus NO, the default at value 0.
 */
using UnityEngine;

public enum LockKeys
{
	NO,
	RED,
	BLUE,
	GREEN,
	SILVER,
	GOLD
}
