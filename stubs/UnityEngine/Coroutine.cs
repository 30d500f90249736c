// Stand-in for the Unity engine (UnityEngine.Coroutine): a running coroutine, stepped by Engine.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;     // what the routine last yielded
		internal float until;     // for WaitForSeconds, in game time
		internal int frame;       // frame of the last step
		internal bool done;
		internal Coroutine waiter; // a routine that yielded this one
	}
}
