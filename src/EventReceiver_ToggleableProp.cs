/*
 * Shows or hides a prop by activating its root object from events; ResetEvent turns it back on,
 * and a missing root makes every action do nothing.
 */
using UnityEngine;

public class EventReceiver_ToggleableProp : EventReceiver
{
	public Prop _prop;
	public GameObject root;
	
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
	}
	
	public void TurnOff()
	{
		if(root != null)
			root.SetActive(false);
	}
	
	public void Toggle()
	{
		// Uses activeSelf, the root's own flag, so an inactive parent does not affect which way it
		// flips.
		if(root != null)
			root.SetActive(!root.activeSelf);
	}
}
