/*
 * Switches a poison trap on and off from events by enabling its distance collider and playing or
 * stopping its particles. ResetEvent also turns the trap off through ToggleTrap and clears
 * eventDriven, while still re-enabling the collider and particles. Turning on in Test state awards
 * "DEVIOUS" if not yet awarded.
 */
using UnityEngine;

public class EventReceiver_TrapPoison : EventReceiver 
{
	public Prop _prop;
	public TrapBase trap;

	public ParticleSystem targetParticles;

	public override int id {
		get {
			if(_prop != null && _prop.tile != null) 
				cachedIndex = _prop.tile._ID;

			return cachedIndex;
		}
	}
	
	/// <summary>
	/// The name needs both the prop and its tile.
	/// </summary>
	public override string publicName {
		get {
			if(_prop != null && _prop.tile != null) 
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
	}
	
	public override void ResetEvent ()
	{
		base.ResetEvent ();
		trap.ToggleTrap (false);
		trap.eventDriven = false;
		if(trap.distanceCollider != null)
			trap.distanceCollider.enabled = true;
		if(targetParticles != null)
			targetParticles.Play();
	}
	
	public override void InitialiseEvent (EventReference er, GameObject source)
	{
		base.InitialiseEvent (er, source);
	}
	
	public void TurnOff()
	{
		// TurnOn and TurnOff never call ToggleTrap; only the collider and particles change.
		if(trap != null && trap.distanceCollider != null)
		{
			trap.distanceCollider.enabled = false;
		}

		if(targetParticles!=null)
		{
			targetParticles.Stop();
		}
	}
	
	public void TurnOn()
	{
		if(trap != null && trap.distanceCollider != null)
		{
			trap.distanceCollider.enabled = true;
		}

		if(targetParticles!=null)
		{
			targetParticles.Play();
		}

		if(GM.inst.state == GameState.Test && !UserManager.master.Awarded("DEVIOUS"))
		{			
			UserManager.master.Award("DEVIOUS", -1f);
		}
	}
}
