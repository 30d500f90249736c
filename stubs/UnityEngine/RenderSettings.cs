// Stand-in for the Unity engine (UnityEngine.RenderSettings): holds the scene's light settings.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Material skybox;
	}
}
