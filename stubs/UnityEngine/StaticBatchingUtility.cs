// Stand-in for the Unity engine (UnityEngine.StaticBatchingUtility): mesh batching, does nothing.
namespace UnityEngine
{
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
