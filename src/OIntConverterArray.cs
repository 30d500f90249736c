/*
 * Lets the JsonFx serializer store ObscuredInt arrays as a plain int array under one key, and
 * rebuilds them on read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Pathfinding.Serialization.JsonFx;

namespace Pathfinding.Serialization
{
	/// <summary>
	/// Writes an ObscuredInt[] as {"values":[...]} and reads it back.
	/// </summary>
	public class OIntConverterArray : JsonConverter
	{
		public override bool CanConvert(Type type)
		{
			return type == typeof(ObscuredInt[]);
		}

		public override Dictionary<string, object> WriteJson(Type type, object value)
		{
			ObscuredInt[] array = (ObscuredInt[])value;
			int[] values = new int[array.Length];
			for (int i = 0; i < array.Length; i++)
			{
				// The implicit conversion yields the plain value, so the JSON holds ordinary
				// numbers.
				values[i] = array[i];
			}
			return new Dictionary<string, object> { { "values", values } };
		}

		public override object ReadJson(Type type, Dictionary<string, object> values)
		{
			List<ObscuredInt> list = new List<ObscuredInt>();
			object v;
			// A missing entry, or one that isn't enumerable, gives an empty array rather than
			// null.
			if (values.TryGetValue("values", out v) && v is IEnumerable)
			{
				foreach (object o in (IEnumerable)v)
				{
					list.Add(Convert.ToInt32(o));
				}
			}
			return list.ToArray();
		}
	}
}
