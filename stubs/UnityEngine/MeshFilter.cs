// Stand-in for the Unity engine (UnityEngine.MeshFilter): holds the object's mesh.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m;

		// As in Unity, reading the mesh of an empty filter gives it a new empty mesh.
		public Mesh mesh { get { if (m == null) m = new Mesh(); return m; } set { m = value; } }

		internal Mesh sharedMeshOrNull { get { return m; } }
	}
}
