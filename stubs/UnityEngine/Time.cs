// Stand-in for the Unity engine (UnityEngine.Time): the game clock, advanced by Engine.RunFrame at a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime, unscaledTime, unscaledDeltaTime, realtimeSinceStartup, timeSinceLevelLoad;
		public static float fixedDeltaTime = 0.02f, timeScale = 1f;
		public static int frameCount;
	}
}
