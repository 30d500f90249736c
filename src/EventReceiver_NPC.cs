/// <summary>
/// Lets events hide and show an NPC marker and labels it for event lists; Hide saves the icon's
/// active state for Show to restore, and ResetEvent makes the NPC visible again.
/// </summary>
public class EventReceiver_NPC : EventReceiver 
{
	public NPCMarker _npc;

	public override int id {
		get {
				if(_npc != null && _npc.tile != null)
					cachedIndex = _npc.tile._ID;

			return cachedIndex;
		}
	}
	
	public override string publicName {
		get {
			if(_npc == null) return string.Empty;

			// Without a game name, books and lecterns get fixed labels and other NPCs are named by
			// their animation set.
			if(string.IsNullOrEmpty(_npc.npcGameName))
			{
				if(_npc.isBook)
				{
					return "BOOK";
				}
				else if(_npc.isLectern)
				{
					return "LECTERN";
				}
				else return string.Format("NPC - {0}", _npc.dynamicAnimatorNames[_npc.animationSet]);
			}
			return _npc.npcGameName;
		}
	}
	public override Tile _tile {
		get {
			if(_npc != null)
				return _npc.tile;
			
			return base._tile;
		}
	}
	
	public override void SetupEvents ()
	{
		base.SetupEvents ();
		availableActions.Add ("HIDE NPC", Hide);
		availableActions.Add ("SHOW NPC", Show);
	}

	/// <summary>
	/// Saved by Hide; it starts false, so Show before any Hide leaves the icon inactive.
	/// </summary>
	bool stateOfIcon;
	
	public void Hide()
	{
		_npc.ToggleNPCViaEvent(false);

		if(_npc.iconObject != null)
		{
			stateOfIcon = _npc.iconObject.activeInHierarchy;
			_npc.iconObject.SetActive(false);
		}
	}
	
	public void Show()
	{
		_npc.ToggleNPCViaEvent(true);

		if(_npc.iconObject != null)
			_npc.iconObject.SetActive(stateOfIcon);
	}

	public override void ResetEvent ()
	{
		base.ResetEvent ();

		_npc.ToggleVisual(true);
		_npc.ToggleNPCViaEvent(true);
	}
}
