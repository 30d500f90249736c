// Stand-in for the Unity engine (UnityEngine.Gizmos): editor drawing, does nothing.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
