using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A prop a player can lift, carry and set down on another tile (barrels, crates). In play it is
/// listed under its runtime ID so network messages can name it; craft puts it back where it was
/// placed.
/// </summary>
public class CarryObject : MonoBehaviour
{
	public static Dictionary<int, CarryObject> staticList = new Dictionary<int, CarryObject>();

	public int runtimeID = -1;
	public InteractiveObject interactiveObject;
	public Collider _collider;
	/// <summary>Position and angles in the carrier's carry root.</summary>
	public Vector3 localPos;
	public Vector3 localRot;
	/// <summary>Where it goes back to when a drop fails; its position when play started.</summary>
	public Vector3 resetPos;
	public CharController held;
	public Tile currentTile;
	public Transform _transform;
	private Transform startParent;
	private Prop _prop;

	void Awake()
	{
		_transform = transform;
		_prop = GetComponent<Prop>();
		if (_collider == null)
			_collider = GetComponent<Collider>();
	}

	public static void ClearStatics()
	{
		staticList = new Dictionary<int, CarryObject>();
	}

	void OnEnterGameplay()
	{
		currentTile = _prop != null ? _prop.tile : null;
		if (currentTile == null)
			return;
		runtimeID = currentTile._ID;
		staticList[runtimeID] = this;
		currentTile.hasCarryObject = true;
		resetPos = _transform.position;
		startParent = _transform.parent;
	}

	void OnEnterCraft()
	{
		if (runtimeID < 0)
			return;
		staticList.Remove(runtimeID);
		if (currentTile != null)
			currentTile.hasCarryObject = false;
		held = null;
		_transform.parent = startParent;
		_transform.position = resetPos;
		_transform.localEulerAngles = Vector3.zero;
		_collider.enabled = true;
		currentTile = _prop != null ? _prop.tile : null;
		runtimeID = -1;
	}

	/// <summary>The tile it left is free again; currentTile keeps the last tile it stood on.</summary>
	public void OnPickedUp()
	{
		if (currentTile != null)
			currentTile.hasCarryObject = false;
	}

	public void OnDropped(Tile t)
	{
		currentTile = t;
		if (t != null)
			t.hasCarryObject = true;
	}
}
