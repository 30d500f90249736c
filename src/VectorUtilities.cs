using UnityEngine;

public static class VectorUtilities
{
	/// <summary>
	/// The same point moved to height y, e.g. to aim or push along the ground only.
	/// </summary>
	public static Vector3 FlattenY(this Vector3 v, float y)
	{
		return new Vector3(v.x, y, v.z);
	}
}
