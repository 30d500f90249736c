// Stand-in for the Unity engine (UnityEngine.TextAsset): the contents of a file under the Resources folder.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(byte[] data) { this.data = data; }

		public byte[] bytes { get { return data; } }

		public string text { get { return new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd(); } }
	}
}
