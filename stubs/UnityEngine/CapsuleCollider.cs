// Stand-in for the Unity engine (UnityEngine.CapsuleCollider): a capsule shape (its box) for the Physics queries.
using System;

namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalExtents
		{
			get
			{
				float h = Math.Max(height * 0.5f, radius);
				return new Vector3(direction == 0 ? h : radius, direction == 1 ? h : radius, direction == 2 ? h : radius);
			}
		}
	}
}
