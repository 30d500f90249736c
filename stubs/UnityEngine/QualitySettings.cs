// Stand-in for the Unity engine (UnityEngine.QualitySettings): holds the quality settings.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount = 1;
		static int level;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = index; }
	}
}
