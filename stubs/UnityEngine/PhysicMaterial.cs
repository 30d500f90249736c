// Stand-in for the Unity engine (UnityEngine.PhysicMaterial): a friction asset that holds nothing, no dynamics.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
	}
}
