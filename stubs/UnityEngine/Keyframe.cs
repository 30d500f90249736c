// Stand-in for the Unity engine (UnityEngine.Keyframe): one key of an AnimationCurve.
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
	}
}
