// Stand-in for the SSAA (SuperSampling_SSAA asset) internal_SSAA camera component: holds the settings, renders nothing.
using UnityEngine;

public class internal_SSAA : MonoBehaviour
{
	public static bool UseDynamicOutputResolution;
	public static SSAA.SSAAFilter Filter;
	public static float Scale = 1f;

	public static void ChangeScale(float scale)
	{
		Scale = scale;
	}
}
