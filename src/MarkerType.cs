/*
 * Names three marker kinds; Utility, at 0, is the default value.
 */
using UnityEngine;

public enum MarkerType
{
	Utility,
	Enemy,
	NPC
}
