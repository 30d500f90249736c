// Stand-in for JsonFx (A* Pathfinding fork) JsonIgnoreAttribute: the field or property is neither written nor read.
using System;

namespace Pathfinding.Serialization.JsonFx
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonIgnoreAttribute : Attribute
	{
	}
}
