/*
 * Names four customisable parts plus None, the default at value 0.
 */
using UnityEngine;

public enum CustomisationItemType
{
	None,
	BodySkin,
	Head,
	Hair,
	Ears

}
