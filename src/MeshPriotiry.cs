/*
 * Ranks meshes First to Tenth as 0 to 9, with None at 10.
 */
using UnityEngine;

public enum MeshPriotiry
{
	First = 0,
	Second = 1,
	Third = 2,
	Fourth = 3,
	Fifth = 4,
	Sixth = 5,
	Seventh = 6,
	Eigth = 7,
	Ninth = 8,
	Tenth = 9,
	None = 10
}
