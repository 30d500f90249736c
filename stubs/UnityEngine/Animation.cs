// Stand-in for the Unity engine (UnityEngine.Animation, the legacy animation): playing from Play on, animates nothing.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		bool playing;

		public bool isPlaying { get { return playing; } }

		public bool Play() { playing = true; return true; }
	}
}
