/*
 * Keeps a static registry of receiver components and sends lists of event references to them,
 * matching each reference's id against a receiver's id. A receiver joins the registry in Awake or
 * OnEnable and leaves it in OnDisable or OnDestroy, so a disabled component drops out of every
 * lookup. Each subclass fills availableActions in SetupEvents with named callbacks, and FireEvent
 * runs the callback whose key equals the requested action name. FireEvents also gates fire-once
 * references through NM's ignore list, forwards the list to other Photon clients, and on the
 * master client records the latest reference per id in networkBackupList.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Pathfinding.Serialization.JsonFx;

public class EventReceiver : MonoBehaviour 
{

   /// <summary>
   /// The base returns -1 and subclasses derive the id from their target's tile; FireEvents matches
   /// reference ids against this value.
   /// </summary>
   public virtual int id { get { return -1;}}
   public virtual Tile _tile { get{return null;}}
   public virtual string publicName { get { return "Unnamed"; } }

	public ReceiverType receiverType;
	public GameObject connecterVisual;
	public GameObject connecterVisualActive;
	/// <summary>
	/// Keyed by action name, so each name maps to at most one callback.
	/// </summary>
	public Dictionary<string, Action> availableActions = new Dictionary<string,Action>();
	public int distanceHack = -1;

	/// <summary>
	/// Subclasses store the last tile id they read here, so their id keeps its value if the target
	/// or its tile later becomes null; it stays -1 until one is read.
	/// </summary>
	protected int cachedIndex = -1;
  
	public static List<EventReceiver> receivers = new List<EventReceiver>();
	/// <summary>
	/// Written only on the master client and keyed by reference id, so a later reference with the
	/// same id replaces the earlier one.
	/// </summary>
	public static Dictionary<int, EventReference> networkBackupList = new Dictionary<int, EventReference>();

   #region static Methods
	public static void FireEvents(List<EventReference> events, GameObject source, int tileID, bool fromNetwork = false)
	{
		bool needsSync = false;
		
		if (events == null || events.Count == 0)
			return;
		
		for (int i = 0; i < events.Count; i++)
		{
			if (events[i] != null)
			{
				// Reduces to !fireOnce || !fired. The flag is set before the receiver lookup, so a
				// reference whose receiver is missing is also marked fired.
				if (!events[i].fireOnce || (events[i].fireOnce && !events[i].fired))
				{
					events[i].fired = true;

                    // Matches on the stored reference id, whereas GetReceiverForReference matches
                    // on the resolved tile's _ID.
                    EventReceiver r = EventReceiver.receivers.Find(p => p.id == events[i].id);

					if (r != null)
					{
						// The stored tileId is overwritten with the caller's tile unless the
						// caller passes -1.
						if (events[i].tileId != tileID && tileID != -1)
							events[i].tileId = tileID;
						
						if (events[i].fireOnce)
						{
							// A fire-once event is skipped when NM already lists this tile, action
							// and id, unless the call came from the network; registering it
							// afterwards blocks later local repeats.
							if (!NM.inst.IsEventOnIgnoreList(tileID, events[i].action, events[i].id) || fromNetwork)
							{
								r.FireEvent(events[i].action, source, tileID);
								
								NM.inst.RegisterEventToIgnoreList(tileID, events[i].action, events[i].id);
								
								needsSync = true;
							}
						}
						else
						{
							r.FireEvent(events[i].action, source, tileID);

							needsSync = true;
						}
					}
					else
					{
						// Removes the dangling reference from the caller's own list; the decrement
						// makes the loop revisit the same index. Removing index 2 of 5 moves the
						// old index 3 into slot 2, and i goes 2 to 1 and back to 2.
						events.RemoveAt(i);
						i--;
					}
				}
			}
		}
		
		if (NM.inst.isOnlineGame && !NM.inst.inTransition && needsSync)
		{
			if (!fromNetwork)
			{
				// The list is serialized after removals; tile and fired are JsonIgnore, so the
				// payload carries id, action, fireOnce, exInt and tileId. Calls that came from the
				// network are not sent on again.
				string s = JsonWriter.Serialize(events);
				NM.inst._pview.RPC("Network_FireEvents", PhotonTargets.Others, s, tileID);
			}

			if (PhotonNetwork.isMasterClient)
			{
				for (int i = 0; i < events.Count; ++i)
				{
					if (events[i] == null)
						continue;
					if (EventReceiver.networkBackupList.ContainsKey(events[i].id))
						EventReceiver.networkBackupList[events[i].id] = events[i];
					else
						EventReceiver.networkBackupList.Add(events[i].id, events[i]);
				}
			}
		}
	}
	
	public static void ResetEvents(List<EventReference> events)
	{
		EventReceiver r = null;
		
		for (int i = 0; i < events.Count; i++)
		{
			if (events[i] != null)
			{
				events[i].fired = false;
				r = GetReceiverForReference(events[i]);
				
				if (r != null)
				{
					r.ResetEvent();
				}
			}
		}
	}
	
	/// <summary>
	/// Receivers here are found through the reference's tile rather than its id, so a reference
	/// whose tile is not yet resolved is skipped.
	/// </summary>
	public static void InitialiseEvents(List<EventReference> events, GameObject source)
	{
		EventReceiver r = null;
		
		for (int i = 0; i < events.Count; i++)
		{
			if (events[i] != null)
			{
				events[i].fired = false;
				r = GetReceiverForReference(events[i]);
				
				if (r != null)
				{
					r.InitialiseEvent(events[i], source);
				}
			}
		}
	}
	
	public static void PostInitialiseEvents(List<EventReference> events, GameObject source)
	{
		EventReceiver r = null;
		
		for (int i = 0; i < events.Count; i++)
		{
			if (events[i] != null)
			{
				events[i].fired = false;
				r = GetReceiverForReference(events[i]);
				
				if (r != null)
				{
					r.PostInitialiseEvent(events[i], source);
				}
			}
		}
	}

	public static void ClearEventsWithID(ref List<EventReference> events, int id)
	{
		events.RemoveAll(p => p.id == id);
	}

	/// <summary>
	/// Drops null references and those whose target receiver is gone, so an editor panel lists
	/// only live connections; a null list becomes an empty one.
	/// </summary>
	public static void CleanupOldConnections(ref List<EventReference> events)
	{
		if (events == null)
			events = new List<EventReference>();
		events.RemoveAll(p => GetReceiverForReference(p) == null);
	}

	/// <summary>
	/// Only works once OnLoaded or the editor has set er.tile; a reference carrying only an id
	/// returns null.
	/// </summary>
	public static EventReceiver GetReceiverForReference(EventReference er)
	{
		if (er == null || er.tile == null)
			return null;

		return EventReceiver.receivers.Find(p => p.id == er.tile._ID);
	}

	/// <summary>
	/// Shows the unconnected visual on every receiver reached by any of the given lists.
	/// </summary>
	public static void DisplayConnections(params List<EventReference>[] events)
	{
		EventReceiver r = null;
		
		for (int a = 0; a < events.Length; a++)
		{
			for (int i = 0; i < events[a].Count; i++)
			{
				if (events[a][i] != null)
				{
					r = GetReceiverForReference(events[a][i]);
					if (r != null)
					{
						r.ToggleConnectorDisplay(true, false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Adds source once per matching reference, so foundEvents and foundGameObjects stay parallel:
	/// entry k of one belongs to entry k of the other.
	/// </summary>
	public static void GetReferencesWithTarget(List<EventReference> events, GameObject source, EventReceiver target, ref List<EventReference> foundEvents, ref List<GameObject> foundGameObjects)
	{
		for (int i = 0; i < events.Count; i++)
		{
			if (events[i] != null)
			{
				EventReceiver r = GetReceiverForReference(events[i]);
				
				if (r != null)
				{
					if (r == target)
					{
						foundEvents.Add(events[i]);
						foundGameObjects.Add(source);
					}
				}
			}
		}
	}
	
	public static void DisableAllConnections()
	{
		for (int a = 0; a < receivers.Count; a++)
		{
			if (receivers[a] != null)
			{
				receivers[a].ToggleConnectorDisplay(false, false);
			}
		}
	}

   #endregion

	void Awake()
	{
		// Awake and OnEnable both run when the object starts, so the guard stops a second
		// registration.
		if (!EventReceiver.receivers.Contains(this))
			EventReceiver.receivers.Add(this);

		SetupEvents();

		// turn off any connecter visuals
		if (connecterVisualActive != null)
			connecterVisualActive.SetActive(false);
		
		if (connecterVisual != null)
			connecterVisual.SetActive(false);
	}
	
	void OnDestroy()
	{
		if (EventReceiver.receivers.Contains(this))
			EventReceiver.receivers.Remove(this);

		// Runs after removal from the registry, so a registry lookup by this id during the check
		// no longer finds this component.
		if (LevelManager.inst != null)
			LevelManager.inst.CheckEventsForID(id);
	}
	
	void OnEnable()
	{
		if (!EventReceiver.receivers.Contains(this))
			EventReceiver.receivers.Add(this);
	}
	
	void OnDisable()
	{
		if (EventReceiver.receivers.Contains(this))
			EventReceiver.receivers.Remove(this);
	}

   /// <summary>
   /// Clearing first lets subclasses Add their names without a duplicate-key exception if
   /// SetupEvents runs again.
   /// </summary>
   public virtual void SetupEvents()
   {
      availableActions.Clear();
   }

   public virtual void InitialiseEvent(EventReference er, GameObject source) { }
   public virtual void PostInitialiseEvent(EventReference er, GameObject source) { }
   public virtual void ResetEvent(){}

   /// <summary>
   /// An unknown name runs nothing.
   /// </summary>
   public virtual void FireEvent(string eventName, GameObject source, int tileId)
   {
		foreach (KeyValuePair<string, Action> p in availableActions)
		{
			if (p.Key == eventName)
				p.Value();
		}
   }

   #region Event Stuff
   public virtual bool IsLogicBlock { get { return false; } }
   #endregion

	/// <summary>
	/// With state true only the visual picked by isConnected is shown and the other keeps its
	/// current state; with state false both are hidden.
	/// </summary>
	public void ToggleConnectorDisplay(bool state, bool isConnected)
	{
		if (state)
		{
			if (isConnected)
			{
				if (connecterVisualActive != null)
					connecterVisualActive.SetActive(state);
			}
			else
			{
				if (connecterVisual != null)
					connecterVisual.SetActive(state);
			}
		}
		else // Always close
		{
			if (connecterVisualActive != null)
				connecterVisualActive.SetActive(state);
			
			if (connecterVisual != null)
				connecterVisual.SetActive(state);
		}
	}
}

public class EventReference {
	public int id;
	public string action;
	[JsonIgnore] public Tile tile;
	public bool fireOnce;
	public int exInt;
	[JsonIgnore] public bool fired;
	/// <summary>
	/// Defaults to -1; FireEvents overwrites it with the firing tile's id.
	/// </summary>
	public int tileId = -1;

	public EventReference()
	{ 
		id = 0;
		action = string.Empty; 
		fireOnce = false;
		exInt = -1;
	}
	
	/// <summary>
	/// tile is not serialized, so its _ID is copied into id before saving.
	/// </summary>
	public void PrepareForSave()
	{
		if (tile != null)
			id = tile._ID;
	}
	
	/// <summary>
	/// Treats id as an index into MeshBuilder.inst._tiles; an id outside 0 to Count-1 leaves tile
	/// unchanged.
	/// </summary>
	public void OnLoaded()
	{
		if (id >= 0 && id < MeshBuilder.inst._tiles.Count)
			tile = MeshBuilder.inst._tiles[id];
	}
}
