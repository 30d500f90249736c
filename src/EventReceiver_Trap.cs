/*
 * Lets events turn a trap off, on, or spring it. Once initialised for an event the trap is
 * eventDriven and, if disableDistanceCollider is set, its distance collider is disabled;
 * ResetEvent turns the trap off, clears eventDriven and re-enables that collider. In Test state,
 * turning on or springing awards "DEVIOUS" if not yet awarded.
 */
using UnityEngine;

public class EventReceiver_Trap : EventReceiver 
{
	public Prop _prop;
	public TrapBase trap;

	public override int id {
		get {
			if(_prop != null && _prop.tile != null) 
				cachedIndex = _prop.tile._ID;

			return cachedIndex;
		}
	}
	
	public override string publicName {
		get {
			// Unlike the ID and tile getters, the name also requires the prop to have a tile.
			if(_prop != null&&  _prop.tile != null) 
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
		availableActions.Add ("TURN OFF", TurnOff);
		availableActions.Add ("TURN ON", TurnOn);
		availableActions.Add ("SPRING TRAP", SpringTrap);
	}
	
	public override void ResetEvent ()
	{
		base.ResetEvent ();
		trap.ToggleTrap(false);
		trap.eventDriven = false;

		if(trap.distanceCollider != null && disableDistanceCollider)
		{
			trap.distanceCollider.enabled = true;
		}
	}

	
	public override void InitialiseEvent (EventReference er, GameObject source)
	{
		base.InitialiseEvent (er, source);

		if(trap.distanceCollider != null && disableDistanceCollider)
		{
			trap.distanceCollider.enabled = false;
		}

		trap.eventDriven = true;
	}
	
	public void TurnOff()
	{
		if(trap != null)
			trap.ToggleTrap(false);
	}
	
	public void TurnOn()
	{
		if(trap != null)
			trap.ToggleTrap(true);

		if(GM.inst.state == GameState.Test && !UserManager.master.Awarded("DEVIOUS"))
		{			
			UserManager.master.Award("DEVIOUS", -1f);
		}
	}
	
	public void Toggle()
	{
		trap.SpringTrap();
	}
	
	public void SpringTrap()
	{
		if(GM.inst.state == GameState.Test && !UserManager.master.Awarded("DEVIOUS"))
		{			
			UserManager.master.Award("DEVIOUS", -1f);
		}

		if(trap != null)
			trap.SpringTrap();
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, filling trap and _prop
	/// from the same GameObject.
	/// </summary>
	private void Reset()
	{
		trap = GetComponent<TrapBase>();
		_prop = GetComponent<Prop>();
	}

	public bool disableDistanceCollider = true;
}
