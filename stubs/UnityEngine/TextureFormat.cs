// Stand-in for the Unity engine (UnityEngine.TextureFormat).
namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
}
