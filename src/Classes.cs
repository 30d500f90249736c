/*
 * Names five character classes plus None, the default at value 0.
 */
using UnityEngine;

public enum Classes
{
	None,
	Fighter,
	FireLord,
	IceWizard,
	Rogue,
	Cleric
}
