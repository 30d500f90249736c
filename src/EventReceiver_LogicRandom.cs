/// <summary>
/// Wraps a LogicRandom as an event target flagged as a logic block, reporting its tile, tile ID and
/// name, and mapping the "FIRE" action to FireRandom.
/// </summary>
public class EventReceiver_LogicRandom : EventReceiver
{
	public LogicRandom random;
	public override bool IsLogicBlock { get { return true; } }

	public override int id {
		get {
				if(random != null && random._tile != null)
					cachedIndex = random._tile._ID;

			return cachedIndex;
		}
	}

	public override string publicName {
		get {
			if(random == null) return string.Empty;

			if(random != null && !string.IsNullOrEmpty(random.customName))
				return random.customName;
			else return "RANDOM";
		}
	}
	public override Tile _tile {
		get {

			if(random != null)
				return random._tile;

			return base._tile;
		}
	}
	
	public override void SetupEvents ()
	{
		base.SetupEvents ();
		availableActions.Add ("FIRE", FireEvent);
	}
	
	/// <summary>
	/// Parameterless, unlike the base FireEvent(name, source, tileID), so it matches the action
	/// delegate registered in SetupEvents.
	/// </summary>
	public void FireEvent()
	{
		random.FireRandom();
	}
}
