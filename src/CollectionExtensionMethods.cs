using System.Collections.Generic;
using UnityEngine;

public static class CollectionExtensionMethods
{
	/// <summary>
	/// A random element; the default value for an empty or missing collection.
	/// </summary>
	public static T GetRandom<T>(this IList<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return default(T);
		}
		return list[Random.Range(0, list.Count)];
	}
}
