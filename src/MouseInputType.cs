/*
 * Names two mouse input schemes; Default, at 0, is the default value.
 */
using UnityEngine;

public enum MouseInputType
{
	Default,
	Batman
}
