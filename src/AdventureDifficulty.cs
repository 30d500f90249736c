/*
 * Names four adventure difficulty tiers, EASY through EXTREME, valued 0 to 3.
 */
using UnityEngine;

public enum AdventureDifficulty
{
	EASY = 0,
	MEDIUM = 1,
	HARD = 2,
	EXTREME = 3,
}
