/// <summary>
/// Turns a level trigger's root object on and off from events and tells the trigger through
/// OnTurnedOnViaEvent or OnTurnedOffViaEvent; ResetEvent turns it back on. Tile, ID and name
/// (custom or "TRIGGER") come from the trigger.
/// </summary>
public class EventReceiver_Trigger : EventReceiver
{
	public LevelTrigger trigger;

	public UnityEngine.GameObject root;

	public override int id {
		get {
			if(trigger != null && trigger._tile != null) 
				cachedIndex = trigger._tile._ID;
			
			return cachedIndex;
		}
	}
	
	public override string publicName {
		get {
			if(trigger != null && !string.IsNullOrEmpty(trigger.customName))
				return trigger.customName;
			
			return "TRIGGER";
		}
	}
	public override Tile _tile {
		get { 
			if(trigger != null) 
				return trigger._tile;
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
	
	public override void ResetEvent ()
	{
		base.ResetEvent ();
		TurnOn();
	}
		
	public void TurnOn()
	{
		if(root != null)
			root.SetActive(true);

		if(trigger != null) trigger.OnTurnedOnViaEvent();
	}
	
	public void TurnOff()
	{
		if(root != null)
			root.SetActive(false);

		if(trigger != null) trigger.OnTurnedOffViaEvent();
	}
	
	public void Toggle()
	{
		if(root != null)
		{
			root.SetActive(!root.activeSelf);

			// Reads activeSelf after flipping it, so the notification matches the new state;
			// without a root, Toggle does nothing.
			if(root.activeSelf)
			{				
				trigger.OnTurnedOnViaEvent();
			}
			else trigger.OnTurnedOffViaEvent();
		}
	}
}
