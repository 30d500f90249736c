// Stand-in for the Unity engine (UnityEngine.Screen): a 1920x1080 screen that SetResolution (the game or the host) changes.
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, SetResolution changes width and height at once, and resolutions is a fixed
	/// list of three.
	/// </summary>
	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

		public static Resolution[] resolutions
		{
			get
			{
				return new[] {
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1600, height = 900, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
