// Stand-in for JsonFx (A* Pathfinding fork) JsonWriter: writes an object as JSON text (through Newtonsoft.Json, JsonFx's rules).
using System.Text;
using Newtonsoft.Json;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonWriter
	{
		readonly StringBuilder output;
		readonly JsonWriterSettings settings;

		public JsonWriter(StringBuilder output) : this(output, new JsonWriterSettings())
		{
		}

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
		{
			this.output = output;
			this.settings = settings;
		}

		public void Write(object value)
		{
			output.Append(JsonConvert.SerializeObject(value, JsonConverter.Settings(settings.converters, false)));
		}

		public static string Serialize(object value)
		{
			StringBuilder sb = new StringBuilder();
			new JsonWriter(sb).Write(value);
			return sb.ToString();
		}
	}
}
