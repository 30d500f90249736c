/*
 * Names five mana kinds plus None, the default at value 0.
 */
using UnityEngine;

public enum ManaNames
{
	None,
	RAGE,
	EMBER,
	FROST,
	SHADOW,
	GLORY

}
