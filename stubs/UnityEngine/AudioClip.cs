// Stand-in for the Unity engine (UnityEngine.AudioClip): a sound asset with no samples.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
