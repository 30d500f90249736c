// Stand-in for the Unity engine (UnityEngine.Mesh): holds its arrays; the bounds follow the vertices.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color32[] colors32 = new Color32[0];
		public Vector4[] tangents = new Vector4[0];
		public Bounds bounds;

		// As in Unity, setting the vertices recalculates the bounds.
		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set { verts = (Vector3[])value.Clone(); RecalculateBounds(); }
		}

		public void RecalculateBounds()
		{
			bounds = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in verts) bounds.Encapsulate(v);
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors32 = new Color32[0];
			tangents = new Vector4[0];
		}
	}
}
