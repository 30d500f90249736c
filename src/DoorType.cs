/*
 * Names two door models plus NONE, the default at value 0.
 */
using UnityEngine;

public enum DoorType
{
	NONE,
	MetalGate01,
	WoodenDoor01	
}
