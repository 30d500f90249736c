/*
 * Names thirteen mutators plus None, the default at value 0.
 */
using UnityEngine;

public enum MutatorType
{
	None,
	Healer,
	Regen,
	Lightning,
	Silence,
	Teleporter,
	Firestarter,
	Frostbite,
	Grabber,
	Rage,
	Hardy,
	Drainer,
	Leecher,
	Gassy,


}
