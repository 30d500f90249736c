// Stand-in for the Unity engine (UnityEngine.Cursor): holds the cursor state the game sets; there is no pointer to draw.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}
}
