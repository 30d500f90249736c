// Stand-in for PigeonCoopToolkit Better Trails TrailRenderer_Base: holds emit state and settings, draws nothing.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public class TrailRenderer_Base : MonoBehaviour
	{
		public PCTrailRendererData TrailData = new PCTrailRendererData();
		public bool Emit = true;

		// Moves the trail's points with the object; this stand-in keeps no points.
		public void Translate(Vector3 t)
		{
		}
	}
}
