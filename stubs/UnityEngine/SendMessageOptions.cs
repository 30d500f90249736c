// Stand-in for the Unity engine (UnityEngine.SendMessageOptions).
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
