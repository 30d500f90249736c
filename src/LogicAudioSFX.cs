/*
 * Names thirteen logic sound effects, numbered implicitly from Horns at 0.
 */
using UnityEngine;

public enum LogicAudioSFX
{
	Horns,
	Rumble,
	Thunder,
	Birds,
	
	DeathRattle,
	MonsterGrowl1,
	MonsterGrowl2,
	MonsterGrowl3,
	MonsterGrowl4,
	Screech1,
	Screech2,
	SlidingChains,
	FallingChain,
}
