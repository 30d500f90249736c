// Stand-in for JsonFx (A* Pathfinding fork) JsonReaderSettings: the type converters a JsonReader uses.
using System.Collections.Generic;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReaderSettings
	{
		internal readonly List<JsonConverter> converters = new List<JsonConverter>();

		public void AddTypeConverter(JsonConverter converter)
		{
			converters.Add(converter);
		}
	}
}
