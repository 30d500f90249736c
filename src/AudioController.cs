using UnityEngine;

/// <summary>
/// A looping level sound (fire, water, machinery). It plays in play mode only; with
/// manageAudioLevels its volume falls off with the distance to the nearest player.
/// </summary>
public class AudioController : MonoBehaviour
{
	public AudioSource _audio;
	public bool manageAudioLevels = true;
	public float maxVolume = 1f;
	/// <summary>Silent from this distance on; full volume at the source.</summary>
	public float range = 10f;

	void Awake()
	{
		if (_audio == null)
			_audio = GetComponent<AudioSource>();
	}

	void OnEnable()
	{
		if (LevelManager.inst != null && !LevelManager.inst.audioControllers.Contains(this))
			LevelManager.inst.audioControllers.Add(this);
	}

	void OnDestroy()
	{
		if (LevelManager.inst != null)
			LevelManager.inst.audioControllers.Remove(this);
	}

	public void OnEnterGameplay()
	{
		if (_audio == null)
			return;
		if (manageAudioLevels)
			CalculateVolume();
		_audio.Play();
	}

	public void OnEnterCraft()
	{
		if (_audio != null)
			_audio.Stop();
	}

	/// <summary>Halfway out of range gives half of maxVolume.</summary>
	public void CalculateVolume()
	{
		if (_audio != null)
			_audio.volume = maxVolume * (1f - Mathf.Clamp01(NearestPlayerDistance(transform.position) / range));
	}

	/// <summary>Distance from pos to the nearest living player; infinite without one.</summary>
	public static float NearestPlayerDistance(Vector3 pos)
	{
		float best = float.PositiveInfinity;
		for (int i = 0; LevelManager.inst != null && i < LevelManager.inst._characters.Count; i++)
		{
			CharController c = LevelManager.inst._characters[i];
			if (c != null && !c.isDead)
				best = Mathf.Min(best, Vector3.Distance(c.transform.position, pos));
		}
		return best;
	}
}
