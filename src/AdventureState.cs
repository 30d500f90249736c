/*
 * Names six adventure states, numbered implicitly from UNPUBLISHED at 0.
 */
using UnityEngine;

public enum AdventureState
{
	UNPUBLISHED,
	PUBLISHED,
	BROKEN,
	REJECTED,
	VALIDATE,
	HIDDEN
}
