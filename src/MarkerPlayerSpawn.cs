using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's player spawn, a hidden prop. Its arrows give the players' facing (0) and the
/// camera's yaw (1); its event lists fire when play starts and when a player respawns here.
/// Only the placed spawn (OnPlaced) is the current one, never the editor preview; before one is
/// placed, inst is the first preview, whose lists the prop panel shows.
/// </summary>
public class MarkerPlayerSpawn : Marker
{
	public static MarkerPlayerSpawn inst;
	public static Prop currentProp;

	/// <summary>The current (placed) spawn marker.</summary>
	public static MarkerPlayerSpawn currentMarker;

	void Awake()
	{
		if (inst == null) inst = this;
	}

	/// <summary>The marker that holds the spawn's event lists, which is the marker itself.</summary>
	public MarkerPlayerSpawn spawnReference
	{
		get { return this; }
	}

	public Transform[] arrows = new Transform[0];
	public List<EventReference> onGameStart = new List<EventReference>();
	public List<EventReference> onRespawn = new List<EventReference>();

	void OnEnable()
	{
		LevelManager.onInitialiseEvents += InitialiseEvents;
		LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
		LevelManager.onResetEvents += ResetEvents;
		LevelManager.onCheckEvents += CheckEvents;
		LevelManager.getEventsWithTarget += GetEventsWithTarget;
	}

	void OnDisable()
	{
		LevelManager.onInitialiseEvents -= InitialiseEvents;
		LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
		LevelManager.onResetEvents -= ResetEvents;
		LevelManager.onCheckEvents -= CheckEvents;
		LevelManager.getEventsWithTarget -= GetEventsWithTarget;
	}

	void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources)
	{
		EventReceiver.GetReferencesWithTarget(onGameStart, gameObject, er, ref result, ref sources);
		EventReceiver.GetReferencesWithTarget(onRespawn, gameObject, er, ref result, ref sources);
	}

	void InitialiseEvents()
	{
		EventReceiver.InitialiseEvents(onGameStart, gameObject);
		EventReceiver.InitialiseEvents(onRespawn, gameObject);
	}

	void PostInitialiseEvents()
	{
		EventReceiver.PostInitialiseEvents(onGameStart, gameObject);
		EventReceiver.PostInitialiseEvents(onRespawn, gameObject);
	}

	void ResetEvents()
	{
		EventReceiver.ResetEvents(onGameStart);
		EventReceiver.ResetEvents(onRespawn);
	}

	void CheckEvents(int id)
	{
		EventReceiver.ClearEventsWithID(ref onGameStart, id);
		EventReceiver.ClearEventsWithID(ref onRespawn, id);
	}

	/// <summary>Sent by PropManager when the prop is placed or loaded.</summary>
	void OnPlaced()
	{
		inst = currentMarker = this;
		currentProp = GetComponent<Prop>();
	}

	void OnRemoveProp()
	{
		Release();
	}

	void OnDestroy()
	{
		Release();
	}

	void Release()
	{
		if (inst == this) inst = null;
		if (currentMarker == this)
		{
			currentMarker = null;
			currentProp = null;
		}
	}

	public void OnGameStarted()
	{
		EventReceiver.FireEvents(onGameStart, gameObject, currentProp != null && currentProp.tile != null ? currentProp.tile._ID : -1, false);
	}

	/// <summary>Turns one arrow about y, e.g. RotateArrow(0, 45) turns the players' facing right.</summary>
	public void RotateArrow(int index, float angle)
	{
		if (index < arrows.Length && arrows[index] != null)
			arrows[index].localEulerAngles = new Vector3(0f, Mathf.Repeat(arrows[index].localEulerAngles.y + angle, 360f), 0f);
	}

	public void SetRotOnLoad(int index, int y)
	{
		if (index < arrows.Length && arrows[index] != null)
			arrows[index].localEulerAngles = new Vector3(0f, y, 0f);
	}
}
