using UnityEngine;
using SSAA;

// configure SuperSsampling through a component on your app's camera(s) (from Assets folder)
public class SuperSampling_SSAA : MonoBehaviour
{
	// Render Scale
	public float Scale;
	// Render Filter
	public SSAAFilter Filter = SSAA.SSAAFilter.HighQualityBicubic;
    public bool unlocked;

    // Dynamic Output Resolution -> not used in this demo.  If output resolution is going to be dynamic the ... 
	public bool UseDynamicOutputResolution = false;
	void OnEnable()
	{
		// ... true flag should be set true here.
		internal_SSAA ssaa = gameObject.AddComponent<internal_SSAA>();
		// The component is hidden from the Inspector and never saved with the scene, so each
		// enable adds a fresh one.
		ssaa.hideFlags = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
		// This should be false if render output is of a static resolution.
		internal_SSAA.UseDynamicOutputResolution = UseDynamicOutputResolution;
		// Options - Nearest Neighbor, Bilinear, High Quality Bicubic, Catmull Rom, Best Upscaler, Uber Best
		internal_SSAA.Filter = Filter;
		// Render Scale
		internal_SSAA.ChangeScale(Scale);
	}

	void OnDisable()
	{
		// remove SSAA component from camera
		internal_SSAA internalSsaa = gameObject.GetComponent<internal_SSAA>();
		if (internalSsaa != null)
		{
			Destroy(internalSsaa);
		}
	}
}
