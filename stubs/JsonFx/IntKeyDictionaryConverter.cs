// Stand-in for A* Pathfinding's Pathfinding.Serialization.IntKeyDictionaryConverter: writes a Dictionary<int, V> as a JSON object with the keys as strings, and back.
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

namespace Pathfinding.Serialization
{
	public class IntKeyDictionaryConverter : JsonConverter
	{
		readonly Type kind;

		public IntKeyDictionaryConverter() : this(typeof(Dictionary<,>))
		{
		}

		protected IntKeyDictionaryConverter(Type kind)
		{
			this.kind = kind;
		}

		public override bool CanConvert(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == kind && type.GetGenericArguments()[0] == typeof(int);
		}

		public override Dictionary<string, object> WriteJson(Type type, object value)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			foreach (DictionaryEntry e in (IDictionary)value)
				d.Add(e.Key.ToString(), e.Value);
			return d;
		}

		public override object ReadJson(Type type, Dictionary<string, object> values)
		{
			IDictionary d = (IDictionary)Activator.CreateInstance(type);
			Type valueType = type.GetGenericArguments()[1];
			foreach (KeyValuePair<string, object> e in values)
				d.Add(int.Parse(e.Key), Coerce(e.Value, valueType));
			return d;
		}
	}
}
