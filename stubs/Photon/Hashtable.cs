// Stand-in for Photon's client library (ExitGames.Client.Photon.Hashtable): a dictionary whose missing keys read as null.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}
	}
}
