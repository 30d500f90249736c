/*
 * Names death sound choices; None, at 0, is the default value.
 */
using UnityEngine;

public enum DeathSFX
{
	None,
	WetGibs,
	SkeletonBones,
	Minotaur,
	Troll,
	Female,
	Male,
	SkeletonKing
}
