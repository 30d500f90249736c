/*
 * Drives a prop's particle system from events: "TURN ON" plays it, "TURN OFF" stops it and
 * "TOGGLE" switches it. ResetEvent restarts playback; the prop supplies tile, ID and name.
 */
using UnityEngine;

public class EventReceiver_ParticleEffect : EventReceiver 
{
	public Prop _prop;
	public ParticleSystem target;	

	public override int id {
		get {
			if(_prop != null && _prop.tile != null) 
				cachedIndex = _prop.tile._ID;

			return cachedIndex;
		}
	}
	
	public override string publicName {
		get {
			// The display name is the prop's tileSize string, empty without a prop.
			if(_prop != null)
				return _prop.tileSize;
			else return string.Empty;
		}
	}
	
	public override Tile _tile {
		get {
			if(_prop != null)
				return _prop.tile;
			else return base._tile;
		}
	}
	
	public override void SetupEvents ()
	{
		base.SetupEvents ();
		availableActions.Add ("TURN ON", TurnOn);
		availableActions.Add ("TURN OFF", TurnOff);
		availableActions.Add ("TOGGLE", Toggle);
	}
	
	public void TurnOn()
	{
		if(target != null)
			target.Play();
	}
	
	public void TurnOff()
	{
		if(target != null)
			target.Stop();
	}

	public void Toggle()
	{
		if(target != null)
		{
			// isPlaying decides the direction, so a stopped system starts and a running one stops.
			if(target.isPlaying)
			{
				target.Stop();
			}
			else
			{
				target.Play();
			}
		}
	}

	public override void ResetEvent ()
	{
		base.ResetEvent ();

		if(target != null)
			target.Play();
	}
}
