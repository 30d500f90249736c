/*
 * Measures frame rate over half-second windows and shows it on up to two labels. Each frame,
 * Update calls FPSCounter, which averages timeScale/deltaTime across the window. At each window
 * end it updates two identical sets of running averages and lowest values.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	public UILabel fpsLabel;
	public UILabel fpsDetailsLabel;

	private bool p_started = false;
	private float p_updateInterval = 0.5f;
	private float p_accum = 0.0f;
	private int p_frames = 0;
	private float p_timeleft;
	
	public int p_fps;

	public int p_fpsAvg;
	public int p_fpsAccum;
	public int p_counter;
	public int p_fpsLow = 99999;
	public int w_fpsAvg;
	public int w_fpsAccum;
	public int w_counter;
	public int w_fpsLow = 99999;

	void Update()
	{
		FPSCounter();

		if (fpsDetailsLabel != null)
		{
			// The displayed cap follows vsyncCount: 1 gives 60, 2 gives 30 and any other value
			// gives 100.
			int vsCap = 100;

			if (UserManager.master.s.vsyncCount == 1)
			{
				vsCap = 60;
			}
			else if (UserManager.master.s.vsyncCount == 2)
			{
				vsCap = 30;
			}

			fpsDetailsLabel.text = string.Format("[999999]CURRENT FPS [ffffff]{0:0.0}  [999999]CAP [ffffff]{1} ", p_fps, vsCap);
		}

		if (fpsLabel)
		{
			fpsLabel.text = string.Format("{0:0.0}", p_fps);
		}
	}

	public void FPSCounter()
	{
		if (p_started == false)
		{
			p_started = true;
			p_timeleft = p_updateInterval;
		}

		p_timeleft -= Time.deltaTime;
		// Samples are summed, then averaged per window. For example, 25 frames of 0.02 s at
		// timeScale 1 add 50 each, so 1250 / 25 = 50, clamped to 0..600.
		p_accum += Time.timeScale / Time.deltaTime;
		++p_frames;

		if (p_timeleft <= 0.0)
		{
			p_fps = (int)Mathf.Clamp((p_accum / p_frames), 0, 600);
			p_timeleft = p_updateInterval;
			p_accum = 0f;
			p_frames = 0;

			p_counter++;
			p_fpsAccum = p_fpsAccum + p_fps;
			p_fpsAvg = p_fpsAccum / p_counter;

			if (p_fps < p_fpsLow)
			{
				p_fpsLow = p_fps;
			}


			w_counter++;
			w_fpsAccum = w_fpsAccum + p_fps;
			w_fpsAvg = w_fpsAccum / w_counter;

			if (p_fps < w_fpsLow)
			{
				w_fpsLow = p_fps;
			}
		}
	}
}
