using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A spawner prop. In play it places its static spawner enemy (an EC_StaticSpawner), which sends
/// waves of the two chosen enemies at the allowed difficulties, up to spawnCap, every
/// spawnFrequency seconds; onKilled fires when that spawner is destroyed.
/// </summary>
public class EnemySpawner : MonoBehaviour
{
	/// <summary>Placed spawners; the index is the marker id the spawned enemy is given.</summary>
	public static List<EnemySpawner> spawners = new List<EnemySpawner>();

	/// <summary>Enemies the editor can pick from; entry 0 is "NONE" for the second choice.</summary>
	public List<EnemyController> availableEnemies = new List<EnemyController>();
	public EC_StaticSpawner spawnerPrefab;
	public int chosenEnemy1 = 1;
	public int chosenEnemy2;
	public int spawnCap = 3;
	public float spawnFrequency = 5f;
	public bool allowEasy = true;
	public bool allowNormal = true;
	public bool allowHard = true;
	public List<EventReference> onKilled = new List<EventReference>();
	public Transform lookAtPos;
	public Prop _prop;

	public int GetNumberOfDIfficulties
	{
		get { return (allowEasy ? 1 : 0) + (allowNormal ? 1 : 0) + (allowHard ? 1 : 0); }
	}

	/// <summary>
	/// Each spawner costs its cap times its waves per 10 seconds: 3 enemies every 5 s cost 6.
	/// </summary>
	public static float GetCombinedDifficultyOfSpawners()
	{
		float total = 0f;
		for (int i = 0; i < spawners.Count; i++)
		{
			if (spawners[i] != null)
				total += spawners[i].spawnCap * (10f / spawners[i].spawnFrequency);
		}
		return total;
	}

	void Awake()
	{
		_prop = GetComponent<Prop>();
		if (lookAtPos == null)
			lookAtPos = transform;
	}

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
		EventReceiver.GetReferencesWithTarget(onKilled, gameObject, er, ref result, ref sources);
	}

	void InitialiseEvents()
	{
		EventReceiver.InitialiseEvents(onKilled, gameObject);
	}

	void PostInitialiseEvents()
	{
		EventReceiver.PostInitialiseEvents(onKilled, gameObject);
	}

	void ResetEvents()
	{
		EventReceiver.ResetEvents(onKilled);
	}

	void CheckEvents(int id)
	{
		EventReceiver.ClearEventsWithID(ref onKilled, id);
	}

	/// <summary>Sent by PropManager when the prop is placed or loaded; the preview never counts.</summary>
	void OnPlaced()
	{
		if (!spawners.Contains(this))
			spawners.Add(this);
	}

	void OnRemoveProp()
	{
		spawners.Remove(this);
	}

	void OnDestroy()
	{
		spawners.Remove(this);
	}

	/// <summary>
	/// Places the static spawner enemy, as EnemyMarker.Spawn does: offline, in the lobby or on the
	/// master client only. Its marker id is this spawner's index, which links it back here.
	/// </summary>
	public void Spawn()
	{
		if (spawnerPrefab == null)
		{
			Debug.LogError(name + " :: Enemy spawner with no spawner prefab!");
			return;
		}
		if (PhotonNetwork.offlineMode || (NM.inst.isOnline && PhotonNetwork.insideLobby || PhotonNetwork.isMasterClient))
		{
			object[] data = new object[] { spawners.IndexOf(this), 0, false, false, 999 };
			NM.inst.Instantiate(spawnerPrefab.gameObject.name, transform.position, transform.rotation, data);
		}
	}
}
