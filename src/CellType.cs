/*
 * Names ten cell kinds; Abyss, at 0, is the default value.
 */
using UnityEngine;

public enum CellType
{
	Abyss,
	Wall,
	Path,
	Room,
	Door,
	Exit,
	Maze_A,
	Maze_B,
	Stair,
	PathEdge	
}
