using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A destructible wall. Hits wear it down; when it falls, the hitting client tells the others,
/// and every client removes the wall. Craft mode rebuilds it.
/// </summary>
public class DestructibleTrigger : MonoBehaviour
{
	/// <summary>Walls in play, keyed by their tile ID.</summary>
	public static Dictionary<int, DestructibleTrigger> staticList = new Dictionary<int, DestructibleTrigger>();

	public float health = 4f;
	public GameObject wall;
	public GameObject destroyEffect;
	public bool destroyed;
	private float currentHealth;
	private int runtimeID = -1;
	private Prop _prop;

	void Awake()
	{
		_prop = GetComponentInParent<Prop>();
		currentHealth = health;
	}

	void OnEnterGameplay()
	{
		if (_prop != null && _prop.tile != null)
		{
			runtimeID = _prop.tile._ID;
			staticList[runtimeID] = this;
		}
	}

	void OnEnterCraft()
	{
		staticList.Remove(runtimeID);
		destroyed = false;
		currentHealth = health;
		SetWall(true);
	}

	/// <summary>A sword hit does 4, so a wall of health 4 falls at once; source may be null (events).</summary>
	public void Damage(float amount, Collider source)
	{
		if (destroyed)
			return;
		currentHealth -= amount;
		if (currentHealth > 0f)
			return;
		if (NM.inst != null && NM.inst.isOnlineGame && runtimeID > -1)
			NM.inst._pview.RPC("Network_DestructibleTriggerDestroy", PhotonTargets.Others, runtimeID, false);
		DestroyWallImmediate(false);
	}

	/// <summary>instant skips the effect, as for a player joining after the wall fell.</summary>
	public void DestroyWallImmediate(bool instant)
	{
		if (destroyed)
			return;
		destroyed = true;
		SetWall(false);
		if (_prop != null)
			_prop.ClearBlockedTileList();
		if (LevelManager.inst != null)
			LevelManager.inst.dirtyPathScan = true;
		if (!instant && destroyEffect != null)
		{
			GameObject fx = Instantiate(destroyEffect, transform.position, transform.rotation) as GameObject;
			LevelManager.inst.AddPlayOnlyGameObject(fx);
		}
	}

	void SetWall(bool state)
	{
		if (wall != null)
			wall.SetActive(state);
		if (_prop != null && _prop._collider != null)
			_prop._collider.enabled = state;
	}
}
