// Stand-in for the Unity engine (UnityEngine.AudioSource): holds its settings; playing from Play until Stop, sounds nothing.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool playOnAwake = true;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
	}
}
