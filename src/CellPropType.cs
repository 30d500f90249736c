/*
 * Names what a cell may hold, with None at 0 as default.
 */
using UnityEngine;

public enum CellPropType
{
	None,
	Chest,
	Enemy,
	Boss,
}
