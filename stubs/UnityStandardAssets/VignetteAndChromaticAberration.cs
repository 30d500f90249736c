// Stand-in for Unity's Standard Assets (UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration): an image effect that holds its settings, draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity = 0.036f, blur;
	}
}
