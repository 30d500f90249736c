using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

namespace Pathfinding.Serialization
{
	/// <summary>
	/// Writes an Item (of any subclass) with all its fields, and reads it back as the subclass its
	/// itemType names (Item.LoadData), so weapon damage, shield protection and ring times survive.
	/// </summary>
	public class ItemConverter : JsonConverter
	{
		public override bool CanConvert(Type type)
		{
			return typeof(Item).IsAssignableFrom(type);
		}

		public override Dictionary<string, object> WriteJson(Type type, object value)
		{
			return Write((Item)value);
		}

		public override object ReadJson(Type type, Dictionary<string, object> values)
		{
			return Read(values);
		}

		internal static Dictionary<string, object> Write(Item item)
		{
			return item == null ? null : JsonReader.Deserialize<Dictionary<string, object>>(item.SerializedData());
		}

		internal static Item Read(Dictionary<string, object> values)
		{
			return values == null ? null : Item.LoadData(JsonWriter.Serialize(values));
		}
	}
}
