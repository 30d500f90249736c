using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A prop that breaks when hit enough (pots, crates, barricades). Breaking it swaps its intact
/// visual for the broken one and frees the tiles it blocked; craft mode mends it.
/// </summary>
public class Breakable : MonoBehaviour
{
	/// <summary>Breakables in play, keyed by their tile ID; late joiners get the broken ones.</summary>
	public static Dictionary<int, Breakable> staticList = new Dictionary<int, Breakable>();

	public float health = 1f;
	public GameObject intactVisual;
	public GameObject brokenVisual;
	public AudioClip breakClip;
	/// <summary>False once broken.</summary>
	public bool canBreak = true;
	private float currentHealth;
	private Prop _prop;

	void Awake()
	{
		_prop = GetComponentInParent<Prop>();
		currentHealth = health;
	}

	public static void ClearStatics()
	{
		staticList = new Dictionary<int, Breakable>();
	}

	void OnEnterGameplay()
	{
		if (_prop != null && _prop.tile != null)
			staticList[_prop.tile._ID] = this;
	}

	void OnEnterCraft()
	{
		canBreak = true;
		currentHealth = health;
		SetBroken(false);
		if (_prop != null && _prop.tile != null && _prop.tileBlockArea != null)
			_prop.SetupTileExtents();
	}

	/// <summary>Hits only count in play; health 1 breaks on the second 0.5 hit.</summary>
	public void Damage(float amount)
	{
		if (!canBreak || (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test))
			return;
		currentHealth -= amount;
		if (currentHealth <= 0f)
			Break();
	}

	public void Break()
	{
		if (!canBreak)
			return;
		canBreak = false;
		SetBroken(true);
		if (_prop != null)
			_prop.ClearBlockedTileList();
		if (LevelManager.inst != null)
			LevelManager.inst.dirtyPathScan = true;
		if (breakClip != null)
			SoundManager.inst.PlayProximityClipAtPos(breakClip, transform.position, 1f, 1f);
	}

	void SetBroken(bool broken)
	{
		if (intactVisual != null)
			intactVisual.SetActive(!broken);
		if (brokenVisual != null)
			brokenVisual.SetActive(broken);
		if (_prop != null && _prop._collider != null)
			_prop._collider.enabled = !broken;
	}
}
