/// <summary>
/// Opens and closes a sliding door from events; each action marks the door eventDriven, and
/// ResetEvent closes it and clears that flag.
/// </summary>
public class EventReceiver_Sliding : EventReceiver
{
	public Prop _prop;
	public Sliding _sliding;

	public override int id {
		get {
			if(_prop != null && _prop.tile != null) 
				cachedIndex = _prop.tile._ID;

			return cachedIndex;
		}
	}
	
	/// <summary>
	/// Named by the prop's tileSize string, empty without a prop.
	/// </summary>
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
	

	public override void ResetEvent ()
	{
		base.ResetEvent ();

		_sliding.SetDoorState(false);
		_sliding.eventDriven = false;
	}
	
	public void Open()
	{
		_sliding.SetDoorState(true);
		_sliding.eventDriven = true;
	}
	
	public void Close()
	{
		_sliding.SetDoorState(false);
		_sliding.eventDriven = true;
	}
}
