// Stand-in for JsonFx (A* Pathfinding fork) JsonWriterSettings: the type converters a JsonWriter uses.
using System.Collections.Generic;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonWriterSettings
	{
		internal readonly List<JsonConverter> converters = new List<JsonConverter>();

		public void AddTypeConverter(JsonConverter converter)
		{
			converters.Add(converter);
		}
	}
}
