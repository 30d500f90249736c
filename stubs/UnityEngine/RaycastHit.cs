// Stand-in for the Unity engine (UnityEngine.RaycastHit): what a Physics query found.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
