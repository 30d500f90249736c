// Stand-in for the Unity engine (UnityEngine.ContactPoint): plain data of a contact point.
namespace UnityEngine
{
	public struct ContactPoint
	{
		public Vector3 point, normal;
	}
}
