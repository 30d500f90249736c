using UnityEngine;

/// <summary>
/// The tile grid: tiles sit on whole-unit x/z positions; neighbour slots run clockwise from +z
/// (0 +z, 1 +x+z, 2 +x, 3 +x-z, 4 -z, 5 -x-z, 6 -x, 7 -x+z), so slot i faces slot (i + 4) mod 8.
/// </summary>
public static class TileHelper
{
	public static readonly Vector3[] offsets = new Vector3[]
	{
		new Vector3(0f, 0f, 1f),
		new Vector3(1f, 0f, 1f),
		new Vector3(1f, 0f, 0f),
		new Vector3(1f, 0f, -1f),
		new Vector3(0f, 0f, -1f),
		new Vector3(-1f, 0f, -1f),
		new Vector3(-1f, 0f, 0f),
		new Vector3(-1f, 0f, 1f),
	};

	/// <summary>
	/// The centre of the grid cell holding the point; keepHeight keeps its y, otherwise y is 0.
	/// </summary>
	public static Vector3 FindCenter(Vector3 point, bool keepHeight)
	{
		return new Vector3(Mathf.Round(point.x), keepHeight ? point.y : 0f, Mathf.Round(point.z));
	}

	/// <summary>
	/// The neighbour slot in which "to" lies as seen from "from".
	/// </summary>
	public static int GetNeighbourID(Vector3 from, Vector3 to)
	{
		float angle = (float)System.Math.Atan2(to.x - from.x, to.z - from.z) * Mathf.Rad2Deg;
		int slot = Mathf.RoundToInt(angle / 45f) % 8;
		return slot < 0 ? slot + 8 : slot;
	}
}
