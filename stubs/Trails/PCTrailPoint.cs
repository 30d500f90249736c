// Stand-in for PigeonCoopToolkit Better Trails PCTrailPoint: one point of a trail.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public class PCTrailPoint
	{
		public Vector3 Position;
		public float TimeActive;

		public virtual void Update(float deltaTime)
		{
			TimeActive += deltaTime;
		}
	}
}
