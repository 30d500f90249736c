// Stand-in for the Unity engine (UnityEngine.Ray): real math, no rendering.
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		Vector3 dir;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

		// Stored normalized, as in Unity.
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }

		public Vector3 GetPoint(float distance) { return origin + dir * distance; }
	}
}
