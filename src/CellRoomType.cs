/*
 * Names six room cell roles; None is first and so the default.
 */
using UnityEngine;

public enum CellRoomType
{
	None,
	Edge,
	Door,
	Floor,
	Wall,
	Spawn
}
