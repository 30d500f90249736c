using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound sources at a volume scaled by the listener's proximity and keeps them in step with
/// the sound setting while they play.
/// </summary>
public static class AudioSourceController
{
	static Dictionary<AudioSource, float> playing = new Dictionary<AudioSource, float>();

	/// <summary>
	/// Sets the volume to proximity times volume (the sound setting, already dampened) and plays.
	/// </summary>
	public static void PlayProximity(this AudioSource s, float proximity, float volume)
	{
		if (s == null)
		{
			return;
		}
		s.volume = Mathf.Clamp01(proximity * volume);
		s.Play();
		playing[s] = proximity;
	}

	/// <summary>
	/// After the volume settings change: the sources still playing take the new sound volume;
	/// finished or destroyed ones are dropped.
	/// </summary>
	public static void UpdateSources()
	{
		List<AudioSource> done = new List<AudioSource>();
		foreach (KeyValuePair<AudioSource, float> p in playing)
		{
			if (p.Key == null || !p.Key.isPlaying)
			{
				done.Add(p.Key);
			}
			else if (UserManager.master != null && UserManager.master.s != null)
			{
				p.Key.volume = Mathf.Clamp01(p.Value * UserManager.master.s.volumeSound);
			}
		}
		foreach (AudioSource s in done)
		{
			playing.Remove(s);
		}
	}
}
