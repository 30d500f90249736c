using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

namespace Pathfinding.Serialization
{
	/// <summary>
	/// Writes a List&lt;Item&gt; as {"items":[...]}, each item as ItemConverter writes it, and reads each
	/// back as its own subclass. Empty places stay null.
	/// </summary>
	public class ItemListConverter : JsonConverter
	{
		public override bool CanConvert(Type type)
		{
			return type == typeof(List<Item>);
		}

		public override Dictionary<string, object> WriteJson(Type type, object value)
		{
			List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
			foreach (Item item in (List<Item>)value)
			{
				items.Add(ItemConverter.Write(item));
			}
			return new Dictionary<string, object> { { "items", items } };
		}

		public override object ReadJson(Type type, Dictionary<string, object> values)
		{
			List<Item> list = new List<Item>();
			object items;
			if (values.TryGetValue("items", out items) && items is IEnumerable)
			{
				foreach (object o in (IEnumerable)items)
				{
					list.Add(ItemConverter.Read(o as Dictionary<string, object>));
				}
			}
			return list;
		}
	}
}
