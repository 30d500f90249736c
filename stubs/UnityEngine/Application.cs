// Stand-in for the Unity engine (UnityEngine.Application): paths under Engine.dataFolder, level loading through Engine, Quit.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static bool runInBackground;
		public static int targetFrameRate = -1;
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return Engine.sceneName; } }
		public static string persistentDataPath { get { return Dir(Engine.dataFolder); } }
		public static string dataPath { get { return Dir(Path.Combine(Engine.dataFolder, "Data")); } }
		public static string streamingAssetsPath { get { return Dir(Path.Combine(dataPath, "StreamingAssets")); } }

		public static void LoadLevel(int index) { Engine.LoadScene(Engine.sceneNames[index]); }
		public static void LoadLevel(string name) { Engine.LoadScene(name); }

		// Runs OnApplicationQuit on the scripts and tells the host to stop (Engine.quitRequested).
		public static void Quit()
		{
			foreach (MonoBehaviour m in Engine.scripts.ToArray()) if (!m.dead) Engine.Call(m, "OnApplicationQuit", null);
			Engine.quitRequested = true;
		}

		static string Dir(string path) { Directory.CreateDirectory(path); return path; }
	}
}
