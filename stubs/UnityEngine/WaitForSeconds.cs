// Stand-in for the Unity engine (UnityEngine.WaitForSeconds): a coroutine waits this long in game time.
namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
