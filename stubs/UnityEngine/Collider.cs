// Stand-in for the Unity engine (UnityEngine.Collider): a shape whose world box Physics queries test.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// The shape in the object's own space: box centre and half size.
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalExtents { get { return Vector3.zero; } }

		public virtual Bounds bounds { get { return WorldBounds(transform, LocalCenter, LocalExtents); } }

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		// World axis-aligned box around a local box under the transform's position, rotation and scale.
		internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 extents)
		{
			Vector3 s = LossyScale(t), e = Vector3.Scale(extents, s);
			Quaternion q = t.rotation;
			Vector3 r = q * new Vector3(e.x, 0f, 0f), u = q * new Vector3(0f, e.y, 0f), f = q * new Vector3(0f, 0f, e.z);
			Vector3 size = new Vector3(Abs(r.x) + Abs(u.x) + Abs(f.x), Abs(r.y) + Abs(u.y) + Abs(f.y), Abs(r.z) + Abs(u.z) + Abs(f.z)) * 2f;
			return new Bounds(t.position + q * Vector3.Scale(center, s), size);
		}

		internal static Vector3 LossyScale(Transform t)
		{
			Vector3 s = Vector3.one;
			for (; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
			return s;
		}

		static float Abs(float f) { return f < 0f ? -f : f; }
	}
}
