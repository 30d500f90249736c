// Stand-in for the Unity engine (UnityEngine.Space).
namespace UnityEngine
{
	public enum Space { World, Self }
}
