/*
 * Names two NPC actions plus None, the default at value 0.
 */
using UnityEngine;

public enum NPCAction
{
	None,
	Wave,
	Scared
}
