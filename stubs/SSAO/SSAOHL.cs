// Stand-in for the SSAOHL screen-space ambient occlusion image effect: holds its settings, renders nothing.
using UnityEngine;

public class SSAOHL : MonoBehaviour
{
	public bool setup;
	public float gamma = 1f;
	public float intensityObscurance;
	public float redshift;
	public int quality;
	public bool fow;

	public void SetQuality(int quality)
	{
		this.quality = quality;
	}

	public void SetFOW(bool state)
	{
		fow = state;
	}
}
