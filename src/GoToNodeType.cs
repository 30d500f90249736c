/*
 * Names two go-to target kinds: NPC at 0, Enemy at 1.
 */
using UnityEngine;

public enum GoToNodeType
{
	NPC,
	Enemy
}
