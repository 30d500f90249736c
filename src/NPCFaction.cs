/*
 * Names two NPC factions: Friendly at 0, Enemy at 1.
 */
using UnityEngine;

public enum NPCFaction
{
	Friendly,
	Enemy
}
