// Stand-in for PigeonCoopToolkit Better Trails PCTrailRendererData: the trail's look settings.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public class PCTrailRendererData
	{
		public AnimationCurve SizeOverLife = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
	}
}
