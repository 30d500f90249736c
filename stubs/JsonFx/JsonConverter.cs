// Stand-in for JsonFx (A* Pathfinding fork) JsonConverter: the base of type converters (a value <-> a string-keyed dictionary); it also holds the hand-over to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NJ = Newtonsoft.Json;

namespace Pathfinding.Serialization.JsonFx
{
	public abstract class JsonConverter
	{
		public abstract bool CanConvert(Type t);

		public abstract Dictionary<string, object> WriteJson(Type type, object value);

		// values holds what the JSON object held: strings, bools, int/long/double, null, nested dictionaries and arrays.
		public abstract object ReadJson(Type type, Dictionary<string, object> values);

		public float CastFloat(object o)
		{
			return o == null ? 0f : Convert.ToSingle(o, CultureInfo.InvariantCulture);
		}

		public double CastDouble(object o)
		{
			return o == null ? 0.0 : Convert.ToDouble(o, CultureInfo.InvariantCulture);
		}

		[ThreadStatic] static NJ.JsonSerializer current;
		static readonly Resolver resolver = new Resolver();

		// Turns a value of a converter's dictionary into type t, reading as the running reader does.
		internal static object Coerce(object value, Type t)
		{
			return value == null ? null : JToken.FromObject(value).ToObject(t, current ?? NJ.JsonSerializer.Create(Settings(new List<JsonConverter>(), true)));
		}

		// JsonFx's rules: public fields and read/write properties, [JsonIgnore] skipped, enums by name, the registered converters first.
		internal static NJ.JsonSerializerSettings Settings(List<JsonConverter> converters, bool reading)
		{
			List<NJ.JsonConverter> all = converters.Select(c => (NJ.JsonConverter)new Adapter(c)).ToList();
			all.Add(new StringEnumConverter());
			return new NJ.JsonSerializerSettings
			{
				ContractResolver = resolver,
				Converters = all,
				ObjectCreationHandling = NJ.ObjectCreationHandling.Replace,
				ConstructorHandling = NJ.ConstructorHandling.AllowNonPublicDefaultConstructor,
				ReferenceLoopHandling = NJ.ReferenceLoopHandling.Ignore,
				NullValueHandling = reading ? NJ.NullValueHandling.Ignore : NJ.NullValueHandling.Include,
				DateParseHandling = NJ.DateParseHandling.None
			};
		}

		static object plain(JToken t)
		{
			switch (t.Type)
			{
				case JTokenType.Object:
					return ((JObject)t).Properties().ToDictionary(p => p.Name, p => plain(p.Value));
				case JTokenType.Array:
					// Like JsonFx: an array of one element type comes back typed (int[], string[]...), else object[].
					object[] items = t.Select(plain).ToArray();
					Type[] types = items.Select(i => i?.GetType()).Distinct().ToArray();
					if (items.Length == 0 || types.Length != 1 || types[0] == null)
						return items;
					Array typed = Array.CreateInstance(types[0], items.Length);
					Array.Copy(items, typed, items.Length);
					return typed;
				case JTokenType.Integer:
					long l = t.Value<long>();
					return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
				default:
					return ((JValue)t).Value;
			}
		}

		sealed class Adapter : NJ.JsonConverter
		{
			readonly JsonConverter fx;

			public Adapter(JsonConverter fx)
			{
				this.fx = fx;
			}

			public override bool CanConvert(Type objectType)
			{
				return fx.CanConvert(objectType);
			}

			public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
			{
				serializer.Serialize(writer, fx.WriteJson(value.GetType(), value));
			}

			public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
			{
				if (reader.TokenType == NJ.JsonToken.Null)
					return null;
				JToken token = JToken.Load(reader);
				current = serializer;
				return token is JObject ? fx.ReadJson(objectType, (Dictionary<string, object>)plain(token)) : plain(token);
			}
		}

		sealed class Resolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, NJ.MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				PropertyInfo pi = member as PropertyInfo;
				if (member.IsDefined(typeof(JsonIgnoreAttribute), true) || (pi != null && !pi.CanWrite))
					p.Ignored = true;
				else if (pi != null)
					p.Writable = true;
				return p;
			}
		}
	}
}
