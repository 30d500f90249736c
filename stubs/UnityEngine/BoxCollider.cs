// Stand-in for the Unity engine (UnityEngine.BoxCollider): a box shape for the Physics queries.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalExtents { get { return size * 0.5f; } }
	}
}
