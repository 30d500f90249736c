/*
 * Lets the JsonFx serializer store ObscuredUint values as a plain uint under "value" and wrap them
 * again on read. Only that exact type is claimed.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Pathfinding.Serialization.JsonFx;

namespace Pathfinding.Serialization
{
	/// <summary>
	/// Writes an ObscuredUint as {"value":n} and reads it back.
	/// </summary>
	public class OUintConverter : JsonConverter
	{
		public override bool CanConvert(Type type)
		{
			return type == typeof(ObscuredUint);
		}

		public override Dictionary<string, object> WriteJson(Type type, object value)
		{
			return new Dictionary<string, object> { { "value", (uint)(ObscuredUint)value } };
		}

		public override object ReadJson(Type type, Dictionary<string, object> values)
		{
			object v;
			// With no "value" key, v stays null and reads back as 0. A negative number makes
			// Convert.ToUInt32 throw.
			values.TryGetValue("value", out v);
			return (ObscuredUint)Convert.ToUInt32(v);
		}
	}
}
