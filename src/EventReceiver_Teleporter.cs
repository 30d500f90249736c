/*
 * Enables or disables a teleporter from events. Both actions mark the teleporter, and its
 * connection when present, as eventDriven before calling SetState with the new enabled flag;
 * ResetEvent clears the flag on this teleporter only. Tile, ID and name come from the teleporter's
 * prop.
 */
using UnityEngine;

public class EventReceiver_Teleporter : EventReceiver
{
	public Teleporter _teleporter;
	public override int id {
		get {
			if(_teleporter != null && _teleporter._prop.tile !=null)
				
				cachedIndex = _teleporter._prop.tile._ID;			
				
			return cachedIndex;
		}
	}
	
	public override string publicName {
		get {
			if(_teleporter == null) return string.Empty;
			// Prefers the prop's internalName, falling back to tileSize when that is empty.
			if(!string.IsNullOrEmpty(_teleporter._prop.internalName))
				return _teleporter._prop.internalName;

			return _teleporter._prop.tileSize;
		}
	}

	public override Tile _tile {
		get {
			if(_teleporter!=null)
				return _teleporter._prop.tile;
			else return base._tile;
		}
	}

	public override void SetupEvents ()
	{
		base.SetupEvents ();
		availableActions.Add("ENABLE", Enable);
		availableActions.Add ("DISABLE", Disable);
	}

	public void Enable()
	{
		// The linked teleporter is flagged too, so both ends are marked event-driven.
		if(_teleporter.connection != null)
		{
			_teleporter.connection.eventDriven = true;
		}

		_teleporter.eventDriven = true;
		_teleporter.SetState(true, true, false);
	}

	public void Disable()
	{
		if(_teleporter.connection != null)
		{
			_teleporter.connection.eventDriven = true;
		}

		_teleporter.eventDriven = true;
		_teleporter.SetState(false, true, false);
	}

	public override void InitialiseEvent (EventReference er, GameObject source)
	{
		base.InitialiseEvent (er, source);
			
	}

	public override void ResetEvent ()
	{
		base.ResetEvent ();

		_teleporter.eventDriven = false;
	}
}
