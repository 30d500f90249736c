// Stand-in for the Unity engine (UnityEngine.SphereCollider): a sphere shape (its box) for the Physics queries.
using System;

namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		// As in Unity the radius scales with the largest axis of the scale.
		public override Bounds bounds
		{
			get
			{
				Vector3 s = LossyScale(transform);
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.position + transform.rotation * Vector3.Scale(center, s), Vector3.one * (2f * r));
			}
		}
	}
}
