/*
 * Keeps a healing portal's two event lists in the level's shared event system: while the component
 * is enabled it joins LevelManager's static event hooks, and each hook passes both lists on to
 * EventReceiver, onAwardedLife first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The event lists of a healing portal checkpoint: onAwardedLife fires when the portal gives a
/// life back, onRespawned when a player respawns at it.
/// </summary>
public class MarkerHealerSpawn : MonoBehaviour
{
	public List<EventReference> onAwardedLife = new List<EventReference>();
	public List<EventReference> onRespawned = new List<EventReference>();

	void OnEnable()
	{
		LevelManager.onInitialiseEvents += InitialiseEvents;
		LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
		LevelManager.onResetEvents += ResetEvents;
		LevelManager.onCheckEvents += CheckEvents;
		LevelManager.getEventsWithTarget += GetEventsWithTarget;
	}

	/// <summary>
	/// Unsubscribing here keeps a disabled or destroyed portal from being called by later hook
	/// calls.
	/// </summary>
	void OnDisable()
	{
		LevelManager.onInitialiseEvents -= InitialiseEvents;
		LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
		LevelManager.onResetEvents -= ResetEvents;
		LevelManager.onCheckEvents -= CheckEvents;
		LevelManager.getEventsWithTarget -= GetEventsWithTarget;
	}

	/// <summary>
	/// Gathers from both lists the references aimed at er into the shared result, with this object
	/// passed for the sources list.
	/// </summary>
	void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources)
	{
		EventReceiver.GetReferencesWithTarget(onAwardedLife, gameObject, er, ref result, ref sources);
		EventReceiver.GetReferencesWithTarget(onRespawned, gameObject, er, ref result, ref sources);
	}

	void InitialiseEvents()
	{
		EventReceiver.InitialiseEvents(onAwardedLife, gameObject);
		EventReceiver.InitialiseEvents(onRespawned, gameObject);
	}

	void PostInitialiseEvents()
	{
		EventReceiver.PostInitialiseEvents(onAwardedLife, gameObject);
		EventReceiver.PostInitialiseEvents(onRespawned, gameObject);
	}

	void ResetEvents()
	{
		EventReceiver.ResetEvents(onAwardedLife);
		EventReceiver.ResetEvents(onRespawned);
	}

	void CheckEvents(int id)
	{
		// Passed by ref so the helper can replace either list.
		EventReceiver.ClearEventsWithID(ref onAwardedLife, id);
		EventReceiver.ClearEventsWithID(ref onRespawned, id);
	}
}
