// Stand-in for the Unity engine (UnityEngine.RenderTexture): a render target nothing is rendered to.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
	}
}
