// Stand-in for the Unity engine (UnityEngine.CharacterJoint): a ragdoll joint that holds nothing, no dynamics.
namespace UnityEngine
{
	public class CharacterJoint : Component
	{
	}
}
