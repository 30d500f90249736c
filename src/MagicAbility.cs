/*
 * Names four magic elements plus None, the default at value 0.
 */
using UnityEngine;

public enum MagicAbility
{
	None,
	Fire,
	Ice,
	Electric,
	Poison
}
