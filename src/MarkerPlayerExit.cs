using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level exit, a hidden prop. It counts the players standing in its trigger; the exit's
/// InteractiveObject (LevelExit) ends the level once every living player is in range.
/// </summary>
public class MarkerPlayerExit : Marker
{
	public static MarkerPlayerExit currentExit;
	public static Prop currentProp;

	public List<CharController> inRange = new List<CharController>();
	public AudioSource _audio;

	/// <summary>Sent by PropManager when the prop is placed or loaded.</summary>
	void OnPlaced()
	{
		currentExit = this;
		currentProp = GetComponent<Prop>();
	}

	void OnRemoveProp()
	{
		Release();
	}

	void OnDestroy()
	{
		Release();
	}

	void Release()
	{
		if (currentExit == this)
		{
			currentExit = null;
			currentProp = null;
		}
	}

	public override void OnEnterGameplay()
	{
		base.OnEnterGameplay();
		inRange.Clear();
		if (_audio != null)
			_audio.Play();
	}

	public override void OnEnterCraft()
	{
		base.OnEnterCraft();
		inRange.Clear();
		if (_audio != null)
			_audio.Stop();
	}

	void OnTriggerEnter(Collider other)
	{
		CharController c = other.GetComponent<CharController>();
		if (c != null && !inRange.Contains(c))
			inRange.Add(c);
	}

	void OnTriggerExit(Collider other)
	{
		CharController c = other.GetComponent<CharController>();
		if (c != null)
			inRange.Remove(c);
	}
}
