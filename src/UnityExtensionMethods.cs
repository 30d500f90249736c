using UnityEngine;

/// <summary>
/// Extension methods on engine objects.
/// </summary>
public static class UnityExtensionMethods
{
	/// <summary>
	/// True for a missing or destroyed object (the engine's own null test).
	/// </summary>
	public static bool IsNull(this Object o)
	{
		return o == null;
	}

	/// <summary>
	/// Puts the object and everything under it on the layer.
	/// </summary>
	public static void SetLayer(this GameObject go, int layer)
	{
		if (go == null)
		{
			return;
		}
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			child.gameObject.SetLayer(layer);
		}
	}
}
