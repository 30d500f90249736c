using UnityEngine;

/// <summary>
/// A pile of gold dropped by an enemy or a chest. The first local player to touch it gets value
/// gold.
/// </summary>
public class Coins : MonoBehaviour
{
	public int value = 10;
	public Rigidbody _rigidbody;
	public SphereCollider sphereCollider;
	private bool taken;

	public Transform _transform
	{
		get { return transform; }
	}

	void Awake()
	{
		if (_rigidbody == null)
			_rigidbody = GetComponent<Rigidbody>();
		if (sphereCollider == null)
			sphereCollider = GetComponent<SphereCollider>();
	}

	void OnTriggerEnter(Collider other)
	{
		CharController c = other.GetComponent<CharController>();
		if (taken || c == null || !c._pview.isMine || c.isDead)
			return;
		taken = true;
		c.AwardGold((uint)value);
		SoundManager.inst.PlaySFXat(SFX.Loot_Pickup, transform.position, 1f);
		Destroy(gameObject);
	}
}
