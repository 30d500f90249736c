// Stand-in for A* Pathfinding's Pathfinding.Serialization.VectorConverter: Vector2, Vector3 and Quaternion as JSON objects {x, y[, z[, w]]}.
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

namespace Pathfinding.Serialization
{
	public class VectorConverter : JsonConverter
	{
		public override bool CanConvert(Type type)
		{
			return type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Quaternion);
		}

		public override Dictionary<string, object> WriteJson(Type type, object value)
		{
			if (value is Vector2 v2)
				return new Dictionary<string, object> { { "x", v2.x }, { "y", v2.y } };
			if (value is Vector3 v3)
				return new Dictionary<string, object> { { "x", v3.x }, { "y", v3.y }, { "z", v3.z } };
			Quaternion q = (Quaternion)value;
			return new Dictionary<string, object> { { "x", q.x }, { "y", q.y }, { "z", q.z }, { "w", q.w } };
		}

		public override object ReadJson(Type type, Dictionary<string, object> values)
		{
			Func<string, float> f = k => values.TryGetValue(k, out object o) ? CastFloat(o) : 0f;
			if (type == typeof(Vector2))
				return new Vector2(f("x"), f("y"));
			if (type == typeof(Vector3))
				return new Vector3(f("x"), f("y"), f("z"));
			return new Quaternion(f("x"), f("y"), f("z"), f("w"));
		}
	}
}
