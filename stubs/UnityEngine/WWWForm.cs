// Stand-in for the Unity engine (UnityEngine.WWWForm): takes the fields; WWW never sends them.
namespace UnityEngine
{
	public class WWWForm
	{
		public void AddField(string fieldName, string value) { }
		public void AddField(string fieldName, int i) { }
		public void AddBinaryData(string fieldName, byte[] contents) { }
	}
}
