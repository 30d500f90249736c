// Stand-in for the Unity engine (UnityEngine.Shader): a named shader asset, compiles nothing.
namespace UnityEngine
{
	public class Shader : Object
	{
		public static void SetGlobalColor(string propertyName, Color color) { }
	}
}
