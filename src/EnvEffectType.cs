/*
 * Names environment effects plus None and Random; None is the default.
 */
using UnityEngine;

public enum EnvEffectType
{
	None,
	Rain,
	Snow,
	Leaves,
	GodRays,
	DustCloud,
	Random
}
