// Stand-in for the Unity engine (UnityEngine.SkinnedMeshRenderer): holds its mesh and bones, draws nothing.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];

		public override Bounds bounds { get { return BoundsOf(sharedMesh); } }
	}
}
