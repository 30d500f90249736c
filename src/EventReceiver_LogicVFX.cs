/// <summary>
/// Wraps a LogicVFX as an event target, reporting its tile, tile ID and custom name (or "CHANGE
/// VFX"), and mapping the "SET VFX" action to SetVFX.
/// </summary>
public class EventReceiver_LogicVFX: EventReceiver
{
	public LogicVFX logicVFX;
	
	public override int id {
		get {
				// The cached ID survives a missing component or tile, so callers keep the last
				// known value.
				if(logicVFX != null && logicVFX._tile != null)
					cachedIndex = logicVFX._tile._ID;

			return cachedIndex;
		}
	}
	
	public override string publicName {
		get {
			if(logicVFX == null) return string.Empty;

			if(logicVFX != null && !string.IsNullOrEmpty(logicVFX.customName))
				return logicVFX.customName;
			else return "CHANGE VFX";
		}
	}
	public override Tile _tile {
		get {
			if(logicVFX != null)
				return logicVFX._tile;
			
			return base._tile;
		}
	}
	
	public override void SetupEvents ()
	{
		base.SetupEvents ();
		availableActions.Add ("SET VFX", ChangeVFX);
	}
	
	public void ChangeVFX()
	{
		logicVFX.SetVFX();
	}
}
