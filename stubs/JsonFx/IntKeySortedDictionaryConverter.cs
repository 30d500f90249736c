// Stand-in for A* Pathfinding's Pathfinding.Serialization.IntKeySortedDictionaryConverter: the same as IntKeyDictionaryConverter for SortedDictionary<int, V>.
using System.Collections.Generic;

namespace Pathfinding.Serialization
{
	public class IntKeySortedDictionaryConverter : IntKeyDictionaryConverter
	{
		public IntKeySortedDictionaryConverter() : base(typeof(SortedDictionary<,>))
		{
		}
	}
}
