/*
 * Lets the JsonFx serializer store ObscuredInt values. CanConvert claims only that exact type,
 * WriteJson stores the plain int, and ReadJson wraps it again.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Pathfinding.Serialization.JsonFx;

namespace Pathfinding.Serialization
{
	/// <summary>
	/// Writes an ObscuredInt as {"value":n} and reads it back.
	/// </summary>
	public class OIntConverter : JsonConverter
	{
		public override bool CanConvert(Type type)
		{
			return type == typeof(ObscuredInt);
		}

		public override Dictionary<string, object> WriteJson(Type type, object value)
		{
			return new Dictionary<string, object> { { "value", (int)(ObscuredInt)value } };
		}

		public override object ReadJson(Type type, Dictionary<string, object> values)
		{
			object v;
			// A missing key leaves v null, which Convert.ToInt32 turns into 0.
			values.TryGetValue("value", out v);
			return (ObscuredInt)Convert.ToInt32(v);
		}
	}
}
