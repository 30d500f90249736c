/*
 * Names eight material categories plus None, the default at 0.
 */
using UnityEngine;

public enum MaterialCategories
{
	None,
	Grass,
	Dirt,
	Misc,
	Stone,
	Wood,
	Interior,
	Desert,
	Snow,
	
}
