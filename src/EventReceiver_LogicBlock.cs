using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Counts inputs per source: each TRIGGER reference registered in InitialiseEvent adds one expected
/// input, and the backup lists keep the full set so it can be restored after firing or on RESET.
/// </summary>
public class EventReceiver_LogicBlock : EventReceiver 
{
	public LogicBlock logicBlock;
	float lastFired;
	/// <summary>
	/// Parallel to firedByEventName; entries are added and removed in pairs, but removal is by
	/// value, so the two lists are not kept index-aligned.
	/// </summary>
	List<GameObject> firedBy = new List<GameObject>();
	List<string> firedByEventName = new List<string>();
	List<GameObject> backupFiredBy = new List<GameObject>();
	List<string> backupFiredByEventName = new List<string>();
	bool waiting;

	public bool isEnabled = true;

	public override int id {
		get {
			if(logicBlock!=null)
				return logicBlock._tile._ID;
			else return base.id;
		}
	}

	public override Tile _tile {
		get {
			if(logicBlock!=null)
				return logicBlock._tile;
			else return base._tile;
		}
	}

	public override string publicName {
		get {
			if(logicBlock != null && !string.IsNullOrEmpty(logicBlock.customName))
				return logicBlock.customName;
			else return "LOGIC BLOCK";
		}
	}
	
	public override void SetupEvents ()
	{
		base.SetupEvents ();
		availableActions.Add ("TRIGGER", Trigger);
		availableActions.Add("DISABLE", Disable);
		availableActions.Add("ENABLE", Enable);
		availableActions.Add("RESET", Reset);
	}

	public override bool IsLogicBlock { get { return true; } }

	public override void InitialiseEvent (EventReference er, GameObject source)
	{
		base.InitialiseEvent (er, source);

		if(er.action == "TRIGGER")
		{
			firedBy.Add (source);
			backupFiredBy.Add (source);

			firedByEventName.Add (er.action);
			backupFiredByEventName.Add (er.action);
		}
	}

	public override void ResetEvent ()
	{
		base.ResetEvent ();

		firedBy.Clear ();
		firedByEventName.Clear ();

		backupFiredBy.Clear ();
		backupFiredByEventName.Clear ();

		isEnabled = true;
	}

	public bool CanFire
	{
		get { 
			// Online, only the master client evaluates and fires, so the block's outputs run once
			// rather than once per client.
			if(NM.inst.isOnlineGame && !PhotonNetwork.isMasterClient) return false;

			// Throttle: with lastFired at 10.0, a call at 10.6 is refused and one at 11.0 is
			// allowed.
			if(Time.time - lastFired < 1f) 
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Polls every frame until the throttle clears, then fires once; leaving Game or Test state
	/// ends the wait without firing.
	/// </summary>
	System.Collections.IEnumerator Wait(string eventName, GameObject source, int tileId)
	{
		while(!CanFire && (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test))
		{
			yield return null;
		}

		// Cleared before firing so the re-entered FireEvent can schedule another wait if needed.
		waiting = false;

		if(GM.inst.state == GameState.Game || GM.inst.state == GameState.Test) 
		{
			if(isEnabled)
				FireEvent(eventName, source, tileId);
		}
	}

	public override void FireEvent (string eventName, GameObject source, int tileID)
	{
		base.FireEvent (eventName, source, tileID);

		if(eventName == "TRIGGER" && isEnabled)
		{
			// What's firing it is either a prop or a trigger...

			if(source == null)
			{				

				Tile t = null;

				if(tileID >= 0 && MeshBuilder.inst._tiles.Count > tileID)
				{
					t = MeshBuilder.inst._tiles[tileID];
				}
				else 
				{
					Debug.LogError("Logic block was told to fire an event but the tile doesn't exist! TileId: " + tileID + " Tile Count: " + MeshBuilder.inst._tiles.Count);
				}

				if(t != null)
				{
					if(t.AttachedProp != null && firedBy.Contains(t.AttachedProp.gameObject))
					{
						source = t.AttachedProp.gameObject;
					}
					else if(t._trigger != null && firedBy.Contains(t._trigger.gameObject))
					{
						source = t._trigger.gameObject;
					}
					else if(t._marker != null && firedBy.Contains(t._marker.gameObject))
					{
						source = t._marker.gameObject;
					}
					else if(t._logicBlock != null && firedBy.Contains(t._logicBlock.gameObject))
					{
						source = t._logicBlock.gameObject;
					}
					else if(t._logicSwitch != null && firedBy.Contains(t._logicSwitch.gameObject))
					{
						source = t._logicSwitch.gameObject;
					}
				}

				// No registered sender on that tile, so the event is ignored.
				if(source == null)
				{
					return;
				}
			}

			// Logic Block is to ignore the source of the events, we aren't listening to who fires off the event. We are just waiting for any events that happen to fire. 
			if(logicBlock.logicType == LogicBlockType.AnyInput || (firedBy.Contains(source) && firedByEventName.Contains(eventName)) || (firedBy.Count == 0 && backupFiredBy.Contains(source)))
			{				
				// In AllInput mode each arrival removes one expected input; the block fires when the
				// list is empty.
				if(logicBlock.logicType == LogicBlockType.AllInput)
				{
					// We have received an event and we are in an ALL state, we can just remove this source from our list
					firedBy.Remove(source);
					firedByEventName.Remove(eventName);
				}
				
				// The input is consumed before the throttle check, so a throttled arrival still
				// counts and the deferred Wait call can complete the set.
				if(!CanFire)
				{	
					if((NM.inst.isOnlineGame && PhotonNetwork.isMasterClient) || !NM.inst.isOnlineGame)
					{
						// Only one pending wait at a time; further throttled arrivals are absorbed
						// into it.
						if(!waiting) 
						{
							waiting = true;
							StartCoroutine(Wait(eventName, source, tileID));
						}
					}

					return;
				}

				// Same here, if it is a "any" block we are just going to fire our events regardless
				// Although we need to block it within a certain time frame, otherwise lots of nasty things will happen

				if(firedBy.Count == 0 || logicBlock.logicType == LogicBlockType.AnyInput)
				{
					lastFired = Time.time;
					logicBlock.OnPassedConditions();

					// Condition is to fire a base event when ALL inputs are received

					// Backup the logicBlock so it can be reset
					if(logicBlock.logicType == LogicBlockType.AllInput)
					{
						firedBy = new List<GameObject>(backupFiredBy);
						firedByEventName = new List<string>(backupFiredByEventName);
					}
				}				
			}
		}	
	}

	public void ResetLists()
	{
	}

	public void Trigger()
	{
	}

	public void Disable()
	{
		isEnabled = false;
	}

	public void Enable()
	{
		isEnabled = true;
	}

	/// <summary>
	/// Only AllInput mode tracks progress, so AnyInput has nothing to restore.
	/// </summary>
	public void Reset()
	{
		if(logicBlock.logicType == LogicBlockType.AllInput)
		{
			firedBy = new List<GameObject>(backupFiredBy);
			firedByEventName = new List<string>(backupFiredByEventName);
		}
	}
}
