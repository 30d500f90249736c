// Stand-in for JsonFx (A* Pathfinding fork) JsonReader: reads JSON text into a typed object (through Newtonsoft.Json, JsonFx's rules).
using System;
using Newtonsoft.Json;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReader
	{
		readonly string input;
		readonly JsonReaderSettings settings;

		public JsonReader(string input) : this(input, new JsonReaderSettings())
		{
		}

		public JsonReader(string input, JsonReaderSettings settings)
		{
			this.input = input;
			this.settings = settings;
		}

		public object Deserialize(Type type)
		{
			return JsonConvert.DeserializeObject(input, type, JsonConverter.Settings(settings.converters, true));
		}

		public T Deserialize<T>()
		{
			return (T)Deserialize(typeof(T));
		}

		public static T Deserialize<T>(string value)
		{
			return new JsonReader(value).Deserialize<T>();
		}
	}
}
