using UnityEngine;

/// <summary>
/// A one-off or effect sound on a character or object (burning, poison, freezing). Its volume
/// falls off with the distance to the nearest player while it plays.
/// </summary>
public class AudioControllerFX : MonoBehaviour
{
	public AudioSource _clip;
	public float maxVolume = 1f;
	public float range = 10f;

	public bool isPlaying
	{
		get { return _clip != null && _clip.isPlaying; }
	}

	void Awake()
	{
		if (_clip == null)
			_clip = GetComponent<AudioSource>();
	}

	void OnEnable()
	{
		if (LevelManager.inst != null && !LevelManager.inst.audioControllersFX.Contains(this))
			LevelManager.inst.audioControllersFX.Add(this);
	}

	void OnDestroy()
	{
		if (LevelManager.inst != null)
			LevelManager.inst.audioControllersFX.Remove(this);
	}

	public void Play()
	{
		if (_clip == null || !GM.CanSFX())
			return;
		CalculateVolume();
		_clip.Play();
	}

	public void Stop()
	{
		if (_clip != null)
			_clip.Stop();
	}

	public void CalculateVolume()
	{
		if (_clip != null)
			_clip.volume = maxVolume * (1f - Mathf.Clamp01(AudioController.NearestPlayerDistance(transform.position) / range));
	}
}
