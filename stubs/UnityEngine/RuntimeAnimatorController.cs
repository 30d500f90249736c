// Stand-in for the Unity engine (UnityEngine.RuntimeAnimatorController): an animation controller asset that holds nothing.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}
}
