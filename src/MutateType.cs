/*
 * Names three mutate modes; Priority at 0, not Default at 2, is the zero value.
 */
using UnityEngine;

public enum MutateType
{
	Priority,
	Suppress,
	Default
}
