// Stand-in for the Unity engine (UnityEngine.Texture): a texture's size and sampling settings.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
	}
}
