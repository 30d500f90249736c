/*
 * Opens and closes a trapdoor from events: Open springs it through SpringTrapViaSwitch and Close
 * calls ResetTrap. Initialising an event disables trapTrigger, and ResetEvent closes the trap and
 * re-enables it.
 */
using UnityEngine;

public class EventReceiver_Trapdoor : EventReceiver
{
	public Prop _prop;
	public Trapdoor trap;
	public Collider trapTrigger;

	public override int id {
		get {
			if(_prop != null && _prop.tile != null) 
				cachedIndex = _prop.tile._ID;

			return cachedIndex;
		}
	}
	
	public override string publicName {
		get {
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
		availableActions.Add ("OPEN", Open);
		availableActions.Add ("CLOSE", Close);
	}
	
	public void Open()
	{		
		// Opening in Test state awards "DEVIOUS" if it has not been awarded yet.
		if(GM.inst.state == GameState.Test && !UserManager.master.Awarded("DEVIOUS"))
		{			
			UserManager.master.Award("DEVIOUS", -1f);
		}

		trap.SpringTrapViaSwitch();
	}
	
	public void Close()
	{
		trap.ResetTrap();
	}
	
	public override void ResetEvent ()
	{
		base.ResetEvent ();
		trap.CloseTrap();

		if(trapTrigger != null)
			trapTrigger.enabled = true;
	}
	
	public override void InitialiseEvent (EventReference er, GameObject source)
	{
		base.InitialiseEvent (er, source);
		
		if(trapTrigger != null)
			trapTrigger.enabled = false;
	}
}
