/*
 * Names three item locations: Equipped 0, Bag 1, Stash 2.
 */
using UnityEngine;

public enum ItemSource
{
	Equipped,
	Bag,
	Stash
}
