// Stand-in for the Unity engine (UnityEngine.AnimationCurve): real evaluation of the keys.
using System;

namespace UnityEngine
{
	[System.Serializable]
	public class AnimationCurve
	{
		Keyframe[] k = new Keyframe[0];

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// Kept sorted by time.
		public Keyframe[] keys
		{
			get { return (Keyframe[])k.Clone(); }
			set
			{
				k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
			}
		}

		// Hermite between the two keys around time (tangents as slopes); the end values outside the keys; 0 without keys.
		public float Evaluate(float time)
		{
			int n = k.Length;
			if (n == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			if (time >= k[n - 1].time) return k[n - 1].value;
			int i = 1;
			while (k[i].time < time) i++;
			Keyframe a = k[i - 1], b = k[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
				+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
	}
}
