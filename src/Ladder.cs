using UnityEngine;

/// <summary>
/// A ladder prop. Its InteractiveObject (Ladder) starts the climb; the capsule marks the climbable
/// height, from its bottom up to the top of the ladder's tile.
/// </summary>
public class Ladder : MonoBehaviour
{
	public CapsuleCollider capsuleCollider;
	private Prop _prop;

	public Tile _tile
	{
		get { return _prop != null ? _prop.tile : null; }
	}

	void Awake()
	{
		_prop = GetComponent<Prop>();
		if (capsuleCollider == null)
			capsuleCollider = GetComponentInChildren<CapsuleCollider>();
	}
}
